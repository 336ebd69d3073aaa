// Stand-in for the game engine (UnityEngine): SKELETON of the object model, to be replaced by the full core.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Object
    {
        public string name { get; set; }
        public static implicit operator bool(Object o) { return !ReferenceEquals(o, null); }
        public static void Destroy(Object o) { }
        public static void Destroy(Object o, float t) { }
        public static void DontDestroyOnLoad(Object o) { }
        public static T FindObjectOfType<T>() where T : Object { return null; }
        public static T[] FindObjectsOfType<T>() where T : Object { return new T[0]; }
        public static T Instantiate<T>(T original) where T : Object { return original; }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform { get { return gameObject.transform; } }
        public T GetComponent<T>() { return gameObject.GetComponent<T>(); }
    }

    public class Behaviour : Component
    {
        public bool enabled { get; set; } = true;
    }

    public class MonoBehaviour : Behaviour
    {
        public Coroutine StartCoroutine(IEnumerator routine) { return null; }
    }

    public class Coroutine { }
    public class ScriptableObject : Object { }

    public class GameObject : Object
    {
        public Transform transform { get; }
        public T GetComponent<T>() { return default(T); }
        public T AddComponent<T>() where T : Component, new() { return null; }
        public void SetActive(bool value) { }
    }

    public class Transform : Component, IEnumerable
    {
        public Transform parent { get; set; }
        public Vector3 position { get; set; }
        public Vector3 localScale { get; set; }
        public IEnumerator GetEnumerator() { yield break; }
    }

    public class RectTransform : Transform { }

    public struct Vector2 { public float x, y; public Vector2(float x, float y) { this.x = x; this.y = y; } }
    public struct Vector3 { public float x, y, z; public Vector3(float x, float y, float z) { this.x = x; this.y = y; this.z = z; } }
    public struct Vector4 { public float x, y, z, w; }
    public struct Quaternion { public float x, y, z, w; }
    public struct Color { public float r, g, b, a; public Color(float r, float g, float b, float a = 1f) { this.r = r; this.g = g; this.b = b; this.a = a; } }
    public struct Color32 { public byte r, g, b, a; }
    public struct Rect { public float x, y, width, height; }

    public class UnityException : Exception
    {
        public UnityException(string message) : base(message) { }
    }

    public static class Debug
    {
        public static void Log(object message) { Console.WriteLine(message); }
        public static void LogWarning(object message) { Console.WriteLine("Warning: " + message); }
        public static void LogError(object message) { Console.WriteLine("Error: " + message); }
        public static void LogException(Exception exception) { Console.WriteLine("Exception: " + exception); }
    }

    public static class Random
    {
        private static System.Random random = new System.Random();
        public static int Range(int min, int max) { return random.Next(min, max); }
        public static float Range(float min, float max) { return min + (float)random.NextDouble() * (max - min); }
    }

    public class TextAsset : Object
    {
        public TextAsset(string text) { this.text = text; }
        public string text { get; }
        public override string ToString() { return text; }
    }

    public static class Resources
    {
        public static Object Load(string path) { return Load(path, typeof(TextAsset)); }
        public static Object Load(string path, Type type)
        {
            var dir = System.IO.Path.Combine(AppContext.BaseDirectory, "Resources", System.IO.Path.GetDirectoryName(path));
            if (!System.IO.Directory.Exists(dir)) return null;
            var file = System.IO.Path.GetFileName(path);
            foreach (var f in System.IO.Directory.GetFiles(dir))
                if (System.IO.Path.GetFileName(f) == file || System.IO.Path.GetFileNameWithoutExtension(f) == file)
                    return new TextAsset(System.IO.File.ReadAllText(f)) { name = file };
            return null;
        }
        public static T Load<T>(string path) where T : Object { return Load(path, typeof(T)) as T; }
    }

    public static class PlayerPrefs
    {
        private static Dictionary<string, object> values = new Dictionary<string, object>();
        public static bool HasKey(string key) { return values.ContainsKey(key); }
        public static void DeleteKey(string key) { values.Remove(key); }
        public static string GetString(string key, string def = "") { object v; return values.TryGetValue(key, out v) ? (string)v : def; }
        public static void SetString(string key, string value) { values[key] = value; }
        public static int GetInt(string key, int def = 0) { object v; return values.TryGetValue(key, out v) ? (int)v : def; }
        public static void SetInt(string key, int value) { values[key] = value; }
        public static float GetFloat(string key, float def = 0) { object v; return values.TryGetValue(key, out v) ? (float)v : def; }
        public static void SetFloat(string key, float value) { values[key] = value; }
        public static void Save() { }
    }
}

namespace UnityEngine
{
    public static class Time
    {
        public static float time;
        public static float deltaTime = 1f / 60f;
        public static float realtimeSinceStartup;
    }
}
