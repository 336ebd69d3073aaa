// Stand-in for the engine's PlayerPrefs: kept in PlayerPrefs.json under Application.persistentDataPath.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text.Json;

namespace UnityEngine
{
    public static class PlayerPrefs
    {
        private const string FileName = "PlayerPrefs.json";

        // Each value is kept with its kind ("s", "i" or "f"), so GetInt of a string key gives the default, as in the engine.
        private sealed class Entry
        {
            public string Kind { get; set; }
            public string Value { get; set; }
        }

        private static Dictionary<string, Entry> values;
        private static string loadedFrom;

        private static Dictionary<string, Entry> Values
        {
            get
            {
                var file = Path.Combine(Application.persistentDataPath, FileName);
                if (values == null || loadedFrom != file)
                {
                    values = new Dictionary<string, Entry>();
                    loadedFrom = file;
                    if (File.Exists(file))
                    {
                        try
                        {
                            values = JsonSerializer.Deserialize<Dictionary<string, Entry>>(File.ReadAllText(file)) ?? values;
                        }
                        catch (JsonException e)
                        {
                            Debug.LogWarning("PlayerPrefs: cannot read " + file + ": " + e.Message);
                        }
                    }
                }
                return values;
            }
        }

        private static string Get(string key, string kind)
        {
            Entry e;
            return Values.TryGetValue(key, out e) && e.Kind == kind ? e.Value : null;
        }

        private static void Set(string key, string kind, string value) { Values[key] = new Entry { Kind = kind, Value = value }; }

        public static bool HasKey(string key) { return Values.ContainsKey(key); }
        public static void DeleteKey(string key) { Values.Remove(key); }

        public static string GetString(string key) { return GetString(key, ""); }
        public static string GetString(string key, string defaultValue) { return Get(key, "s") ?? defaultValue; }
        public static void SetString(string key, string value) { Set(key, "s", value ?? ""); }

        public static int GetInt(string key) { return GetInt(key, 0); }
        public static int GetInt(string key, int defaultValue)
        {
            var v = Get(key, "i");
            return v != null ? int.Parse(v, CultureInfo.InvariantCulture) : defaultValue;
        }
        public static void SetInt(string key, int value) { Set(key, "i", value.ToString(CultureInfo.InvariantCulture)); }

        public static float GetFloat(string key) { return GetFloat(key, 0f); }
        public static float GetFloat(string key, float defaultValue)
        {
            var v = Get(key, "f");
            return v != null ? float.Parse(v, CultureInfo.InvariantCulture) : defaultValue;
        }
        public static void SetFloat(string key, float value) { Set(key, "f", value.ToString("R", CultureInfo.InvariantCulture)); }

        // Writes the file.
        public static void Save()
        {
            var all = Values;
            File.WriteAllText(loadedFrom, JsonSerializer.Serialize(all));
        }

        // The engine also saves when the application quits.
        internal static void SaveIfLoaded() { if (values != null) Save(); }

        // Forgets what is not saved; the file is read again when next used.
        internal static void Reset()
        {
            values = null;
            loadedFrom = null;
        }
    }
}
