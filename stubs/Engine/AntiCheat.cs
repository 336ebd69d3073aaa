// Stand-in for the Anti-Cheat Toolkit (CodeStage.AntiCheat.ObscuredTypes): plain values and preferences stored through PlayerPrefs under their own key prefix.
namespace CodeStage.AntiCheat.ObscuredTypes
{
    public struct ObscuredBool
    {
        private readonly bool value;

        private ObscuredBool(bool value) { this.value = value; }

        public static implicit operator ObscuredBool(bool value) { return new ObscuredBool(value); }
        public static implicit operator bool(ObscuredBool value) { return value.value; }

        public override string ToString() { return value.ToString(); }
    }

    public static class ObscuredPrefs
    {
        // Kept apart from plain preferences of the same name, as the toolkit's own storage is.
        private static string Key(string key) { return "ObscuredPrefs." + key; }

        public static bool HasKey(string key) { return UnityEngine.PlayerPrefs.HasKey(Key(key)); }
        public static void DeleteKey(string key) { UnityEngine.PlayerPrefs.DeleteKey(Key(key)); }
        public static int GetInt(string key) { return UnityEngine.PlayerPrefs.GetInt(Key(key), 0); }
        public static void SetInt(string key, int value) { UnityEngine.PlayerPrefs.SetInt(Key(key), value); }
        public static float GetFloat(string key) { return UnityEngine.PlayerPrefs.GetFloat(Key(key), 0f); }
        public static void SetFloat(string key, float value) { UnityEngine.PlayerPrefs.SetFloat(Key(key), value); }
        public static string GetString(string key) { return UnityEngine.PlayerPrefs.GetString(Key(key), string.Empty); }
        public static void SetString(string key, string value) { UnityEngine.PlayerPrefs.SetString(Key(key), value); }
    }
}
