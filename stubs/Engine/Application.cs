// Stand-in for the engine's Application and Debug (log to the console and to Application.logMessageReceived).
using System;
using System.IO;

namespace UnityEngine
{
    public enum RuntimePlatform
    {
        OSXEditor = 0, OSXPlayer = 1, WindowsPlayer = 2, WindowsEditor = 7, IPhonePlayer = 8, Android = 11,
        LinuxPlayer = 13, LinuxEditor = 16, WebGLPlayer = 17
    }

    public enum SystemLanguage
    {
        Afrikaans, Arabic, Basque, Belarusian, Bulgarian, Catalan, Chinese, Czech, Danish, Dutch, English, Estonian,
        Faroese, Finnish, French, German, Greek, Hebrew, Hungarian, Icelandic, Indonesian, Italian, Japanese, Korean,
        Latvian, Lithuanian, Norwegian, Polish, Portuguese, Romanian, Russian, SerboCroatian, Slovak, Slovenian, Spanish,
        Swedish, Thai, Turkish, Ukrainian, Vietnamese, ChineseSimplified, ChineseTraditional, Unknown
    }

    public enum NetworkReachability { NotReachable, ReachableViaCarrierDataNetwork, ReachableViaLocalAreaNetwork }

    public enum LogType { Error = 0, Assert = 1, Warning = 2, Log = 3, Exception = 4 }

    public static class Application
    {
        public delegate void LogCallback(string condition, string stackTrace, LogType type);

        public static event LogCallback logMessageReceived;

        // The stand-in runs as a desktop player; a host or test may say otherwise.
        public static RuntimePlatform platform { get; set; } = RuntimePlatform.LinuxPlayer;
        /// <summary>
        /// Always false here; the engine's isEditor is true while running inside the editor.
        /// </summary>
        public static bool isEditor { get { return false; } }
        /// <summary>
        /// Like platform above, productName, version, systemLanguage and internetReachability can
        /// be set here, while the engine keeps them read-only; of this group only targetFrameRate
        /// is settable in the engine too.
        /// </summary>
        public static string productName { get; set; } = "Game";
        public static string version { get; set; } = "1.0";
        public static SystemLanguage systemLanguage { get; set; } = SystemLanguage.English;
        public static int targetFrameRate { get; set; } = -1;
        public static NetworkReachability internetReachability { get; set; } = NetworkReachability.ReachableViaLocalAreaNetwork;

        private static string dataPath;

        // The folder for saved data: this setting, else a folder under the temp folder. Created when asked for.
        public static string persistentDataPath
        {
            get
            {
                var path = dataPath;
                if (string.IsNullOrEmpty(path)) path = Path.Combine(Path.GetTempPath(), "game-persistent-data");
                Directory.CreateDirectory(path);
                return path;
            }
            // The engine's persistentDataPath is read-only; here a path set through this setter
            // replaces the temp-folder default.
            set { dataPath = value; }
        }

        /// <summary>
        /// Only records the address in Frame.OpenedUrls; the engine's OpenURL hands it to the
        /// system to open.
        /// </summary>
        public static void OpenURL(string url) { Frame.OpenedUrls.Add(url); }

        // Asks the loop to stop: scripts get OnApplicationQuit at the end of the frame and Frame.QuitRequested is set.
        public static void Quit()
        {
            Frame.QuitRequested = true;
            if (!Frame.inFrame) Frame.DeliverQuit();
        }

        public static void LoadLevelAdditive(string name) { SceneManagement.SceneManager.LoadScene(name, SceneManagement.LoadSceneMode.Additive); }

        // Like the engine, listeners hear a log of another thread on the main thread (at the next frame).
        internal static void Raise(string condition, string stackTrace, LogType type)
        {
            if (Environment.CurrentManagedThreadId != Frame.mainThread)
            {
                Frame.Post(() => Raise(condition, stackTrace, type));
                return;
            }
            var handler = logMessageReceived;
            if (handler == null) return;
            foreach (LogCallback h in handler.GetInvocationList())
            {
                try
                {
                    h(condition, stackTrace, type);
                }
                catch (Exception e)
                {
                    Console.Out.WriteLine("Exception in a log handler: " + e);
                }
            }
        }

        internal static void Reset() { logMessageReceived = null; }
    }

    public static class Debug
    {
        // Off, as in a release build; a host may turn it on.
        public static bool isDebugBuild { get; set; }

        public static void Log(object message) { Write(message, LogType.Log); }
        public static void LogWarning(object message) { Write(message, LogType.Warning); }
        public static void LogError(object message) { Write(message, LogType.Error); }
        public static void LogFormat(string format, params object[] args) { Write(string.Format(format, args), LogType.Log); }

        public static void LogException(Exception exception)
        {
            string condition = exception.GetType().Name + ": " + exception.Message;
            string stack = exception.StackTrace ?? string.Empty;
            Console.Out.WriteLine("Exception: " + exception);
            Application.Raise(condition, stack, LogType.Exception);
        }

        private static void Write(object message, LogType type)
        {
            string text = message == null ? "Null" : message.ToString();
            string prefix = type == LogType.Warning ? "Warning: " : type == LogType.Error ? "Error: " : string.Empty;
            Console.Out.WriteLine(prefix + text);
            string stack = type == LogType.Log ? string.Empty : Environment.StackTrace;
            Application.Raise(text, stack, type);
        }
    }
}
