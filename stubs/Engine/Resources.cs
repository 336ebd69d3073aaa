// Stand-in for the engine's Resources: text assets read from Resources/ beside the program, objects a host registers
// by path (prefabs, as the editor would have made them), blank placeholders for art and sound.
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;

namespace UnityEngine
{
    public static class Resources
    {
        private static readonly Dictionary<string, Object> registered = new Dictionary<string, Object>();
        private static readonly Dictionary<string, Object> loaded = new Dictionary<string, Object>();

        // Makes an asset loadable by path. A game object becomes a prefab: out of the scene (no life cycle, not found
        // by Find), active for its copies; build it inactive (SetActive(false)) if its scripts must not wake meanwhile.
        public static void Register(string path, Object asset)
        {
            registered[path] = asset;
            var go = asset as GameObject ?? (asset as Component)?.gameObject;
            if (go != null)
            {
                go.transform.MarkAsset(true);
                go.m_ActiveSelf = true;
            }
        }

        public static Object Load(string path) { return Load(path, typeof(Object)); }

        public static T Load<T>(string path) where T : Object { return Load(path, typeof(T)) as T; }

        public static Object Load(string path, Type systemTypeInstance)
        {
            Object asset;
            if (registered.TryGetValue(path, out asset))
            {
                if (asset is GameObject go && typeof(Component).IsAssignableFrom(systemTypeInstance))
                    return go.GetComponent(systemTypeInstance);
                return systemTypeInstance.IsInstanceOfType(asset) ? asset : null;
            }
            string key = systemTypeInstance.FullName + ":" + path;
            if (loaded.TryGetValue(key, out asset)) return asset;
            asset = Make(path, systemTypeInstance);
            if (asset != null)
            {
                asset.name = Path.GetFileName(path);
                loaded[key] = asset;
            }
            return asset;
        }

        private static Object Make(string path, Type type)
        {
            if (type == typeof(Object) || type == typeof(TextAsset))
            {
                var file = FindFile(path);
                if (file != null) return new TextAsset(File.ReadAllBytes(file));
                return null;
            }
            if (typeof(GameObject).IsAssignableFrom(type) || typeof(Component).IsAssignableFrom(type) || type.IsAbstract) return null;
            return Placeholder(type);
        }

        // The file Resources/<path> or Resources/<path>.* beside the program.
        private static string FindFile(string path)
        {
            var full = Path.Combine(AppContext.BaseDirectory, "Resources", path.Replace('/', Path.DirectorySeparatorChar));
            var dir = Path.GetDirectoryName(full);
            if (!Directory.Exists(dir)) return null;
            var name = Path.GetFileName(full);
            if (File.Exists(full)) return full;
            foreach (var f in Directory.GetFiles(dir, name + ".*"))
            {
                if (!f.EndsWith(".meta", StringComparison.OrdinalIgnoreCase)) return f;
            }
            return null;
        }

        // A blank object of an art or sound type: its parameterless constructor, else one taking (2, 2) as a size.
        internal static Object Placeholder(Type type)
        {
            const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
            if (type.GetConstructor(flags, null, Type.EmptyTypes, null) != null)
                return (Object)Activator.CreateInstance(type, true);
            var sized = type.GetConstructor(flags, null, new[] { typeof(int), typeof(int) }, null);
            if (sized != null) return (Object)sized.Invoke(new object[] { 2, 2 });
            return null;
        }

        internal static void Reset()
        {
            registered.Clear();
            loaded.Clear();
        }
    }
}
