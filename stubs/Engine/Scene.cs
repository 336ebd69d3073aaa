// Stand-in for the engine's UnityEngine.SceneManagement: scenes are not part of the project, so a load records the
// scene's name and raises sceneLoaded (a host may build the scene's objects there); it creates nothing itself.
using System;
using System.Collections.Generic;

namespace UnityEngine.SceneManagement
{
    /// <summary>
    /// Mimics Unity scene management by scene name: loads and unloads go through Queue, tear down
    /// root objects of the scene being left, and raise sceneLoaded while creationScene points new
    /// root objects at the scene being loaded.
    /// </summary>
    public enum LoadSceneMode { Single = 0, Additive = 1 }

    public struct Scene
    {
        private readonly string m_Name;

        internal Scene(string name) { m_Name = name; }

        public string name { get { return m_Name; } }
        public bool isLoaded { get { return m_Name != null && SceneManager.loaded.Contains(m_Name); } }
    }

    public static class SceneManager
    {
        internal static readonly List<string> loaded = new List<string>();
        /// <summary>
        /// The first scene has the empty name here, whereas Unity's startup scene carries its own
        /// name.
        /// </summary>
        private static string active = string.Empty;
        private static string creating;
        private static readonly List<Action> pending = new List<Action>();

        public static event Action<Scene, LoadSceneMode> sceneLoaded;

        static SceneManager() { loaded.Add(active); }

        // The scene that a new root object belongs to.
        internal static string creationScene { get { return creating ?? active; } }

        public static Scene GetActiveScene() { return new Scene(active); }

        public static Scene GetSceneByName(string name) { return loaded.Contains(name) ? new Scene(name) : default(Scene); }

        public static bool SetActiveScene(Scene scene)
        {
            if (!scene.isLoaded) return false;
            active = scene.name;
            return true;
        }

        // Done at the end of the frame (at once when called outside the frame loop), as the engine loads in the next frame.
        public static void LoadScene(string sceneName) { LoadScene(sceneName, LoadSceneMode.Single); }

        public static void LoadScene(string sceneName, LoadSceneMode mode) { Queue(() => Load(sceneName, mode), null); }

        public static AsyncOperation LoadSceneAsync(string sceneName) { return LoadSceneAsync(sceneName, LoadSceneMode.Single); }

        public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode)
        {
            var op = new AsyncOperation();
            Queue(() => Load(sceneName, mode), op);
            return op;
        }

        public static AsyncOperation UnloadSceneAsync(string sceneName)
        {
            var op = new AsyncOperation();
            Queue(() => Unload(sceneName), op);
            return op;
        }

        public static AsyncOperation UnloadSceneAsync(Scene scene) { return UnloadSceneAsync(scene.name); }

        private static void Queue(Action action, AsyncOperation op)
        {
            Action run = () =>
            {
                action();
                if (op != null) op.m_IsDone = true;
            };
            if (Frame.inFrame) pending.Add(run);
            else run();
        }

        internal static void ProcessPending()
        {
            var now = pending.ToArray();
            pending.Clear();
            foreach (var run in now) run();
        }

        private static void Load(string sceneName, LoadSceneMode mode)
        {
            if (mode == LoadSceneMode.Single)
            {
                foreach (var go in Frame.GameObjects())
                {
                    if (go.m_Destroyed || go.transform.parentInternal != null || go.m_IsAsset || go.m_DontDestroyOnLoad) continue;
                    Frame.DestroyNow(go);
                }
                loaded.Clear();
                active = sceneName;
            }
            if (!loaded.Contains(sceneName)) loaded.Add(sceneName);
            var handler = sceneLoaded;
            creating = sceneName;
            try
            {
                if (handler != null) handler(new Scene(sceneName), mode);
                if (mode == LoadSceneMode.Single) Frame.DeliverLevelLoaded(0);
            }
            catch (Exception e)
            {
                Debug.LogException(e);
            }
            finally
            {
                creating = null;
            }
        }

        private static void Unload(string sceneName)
        {
            if (!loaded.Contains(sceneName)) return;
            foreach (var go in Frame.GameObjects())
            {
                if (go.m_Destroyed || go.transform.parentInternal != null || go.m_IsAsset || go.m_DontDestroyOnLoad) continue;
                if (go.m_Scene == sceneName) Frame.DestroyNow(go);
            }
            loaded.Remove(sceneName);
            // Unloading the only loaded scene goes ahead here and leaves the active name pointing
            // at it, whereas Unity does not support unloading the last scene.
            if (active == sceneName && loaded.Count > 0) active = loaded[0];
        }

        internal static void Reset()
        {
            loaded.Clear();
            active = string.Empty;
            loaded.Add(active);
            creating = null;
            pending.Clear();
            sceneLoaded = null;
        }
    }
}
