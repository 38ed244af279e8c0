// Stand-in for UnityEngine.Application (Unity engine): level loading through EngineHost's scene table, paths, platform, log callback.
using System;
using System.IO;

namespace UnityEngine
{
    public static class Application
    {
        internal static string s_LoadedLevelName = "";
        internal static int s_LoadedLevel = -1;

        public delegate void LogCallback(string condition, string stackTrace, LogType type);

        public static event LogCallback logMessageReceived;
        public static event LogCallback logMessageReceivedThreaded;
        static LogCallback s_LegacyCallback;

        [Obsolete("Use logMessageReceived")]
        public static void RegisterLogCallback(LogCallback handler) { s_LegacyCallback = handler; }
        [Obsolete("Use logMessageReceivedThreaded")]
        public static void RegisterLogCallbackThreaded(LogCallback handler) { s_LegacyCallback = handler; }

        [ThreadStatic] static bool s_InCallback;
        internal static void CallLogCallback(string condition, string stackTrace, LogType type)
        {
            if (s_InCallback) return;   // a handler that logs does not loop
            s_InCallback = true;
            try
            {
                LogCallback a = logMessageReceived, b = logMessageReceivedThreaded, c = s_LegacyCallback;
                if (a != null) a(condition, stackTrace, type);
                if (b != null) b(condition, stackTrace, type);
                if (c != null) c(condition, stackTrace, type);
            }
            catch (Exception e) { Console.Out.WriteLine("EXCEPTION in log callback: " + e); }
            finally { s_InCallback = false; }
        }

        // ---- levels ----
        public static string loadedLevelName { get { return s_LoadedLevelName; } }
        public static int loadedLevel { get { return s_LoadedLevel; } }
        public static int levelCount { get { return Engine.s_SceneOrder.Count; } }
        public static bool isLoadingLevel { get { return Engine.s_PendingLoads.Count > 0; } }

        static string NameOf(int index) { return index >= 0 && index < Engine.s_SceneOrder.Count ? Engine.s_SceneOrder[index] : "#" + index; }

        public static void LoadLevel(string name) { Engine.QueueLoad(name, false, false); }
        public static void LoadLevel(int index) { LoadLevel(NameOf(index)); }
        public static AsyncOperation LoadLevelAsync(string levelName) { return Engine.QueueLoad(levelName, false, true); }
        public static AsyncOperation LoadLevelAsync(int index) { return LoadLevelAsync(NameOf(index)); }
        public static void LoadLevelAdditive(string name) { Engine.QueueLoad(name, true, false); }
        public static void LoadLevelAdditive(int index) { LoadLevelAdditive(NameOf(index)); }
        public static AsyncOperation LoadLevelAdditiveAsync(string levelName) { return Engine.QueueLoad(levelName, true, true); }
        public static AsyncOperation LoadLevelAdditiveAsync(int index) { return LoadLevelAdditiveAsync(NameOf(index)); }
        public static bool CanStreamedLevelBeLoaded(string levelName) { return levelName != null && Engine.s_Scenes.ContainsKey(levelName); }
        public static bool CanStreamedLevelBeLoaded(int levelIndex) { return levelIndex >= 0 && levelIndex < Engine.s_SceneOrder.Count; }
        public static float GetStreamProgressForLevel(string levelName) { return CanStreamedLevelBeLoaded(levelName) ? 1f : 0f; }

        // ---- outside world ----
        public static void OpenURL(string url) { Debug.Log("Application.OpenURL: " + url); }
        /// <summary>
        /// Unity closes the player. Here OnApplicationQuit is sent to all objects and
        /// EngineHost.QuitRequested is set, and nothing more.
        /// </summary>
        public static void Quit()
        {
            Debug.Log("Application.Quit");
            Engine.SendToAll("OnApplicationQuit");
            EngineHost.QuitRequested = true;
        }

        // ---- platform ----
        public static RuntimePlatform platform { get { return RuntimePlatform.LinuxPlayer; } }
        public static bool isEditor { get { return false; } }
        public static bool isPlaying { get { return true; } }
        public static bool isMobilePlatform { get { return false; } }
        public static bool isWebPlayer { get { return false; } }
        public static bool isConsolePlatform { get { return false; } }
        /// <summary>
        /// This and the reachability below are fixed values. Unity reads them from the device: its
        /// language and its network state.
        /// </summary>
        public static SystemLanguage systemLanguage { get { return SystemLanguage.Spanish; } }
        public static NetworkReachability internetReachability { get { return NetworkReachability.ReachableViaLocalAreaNetwork; } }
        public static string version { get { return "1.0"; } }
        public static string unityVersion { get { return "4.7.2f1"; } }
        public static string productName { get { return "Be A Legend Football"; } }
        public static string companyName { get { return ""; } }
        public static string bundleIdentifier { get { return ""; } }
        public static string identifier { get { return ""; } }
        public static bool genuine { get { return true; } }
        public static bool genuineCheckAvailable { get { return false; } }
        public static ThreadPriority backgroundLoadingPriority { get; set; }
        public static int targetFrameRate { get; set; }
        public static bool runInBackground { get; set; }

        // ---- paths ----
        public static string persistentDataPath { get { return Ensure(EngineHost.DataPath); } }
        /// <summary>
        /// This is the same folder as persistentDataPath, which Unity keeps apart from dataPath.
        /// Reading any of these paths also tries to create the folder and ignores a failure.
        /// </summary>
        public static string dataPath { get { return Ensure(EngineHost.DataPath); } }
        public static string streamingAssetsPath { get { return Ensure(Path.Combine(EngineHost.DataPath, "StreamingAssets")); } }
        public static string temporaryCachePath { get { return Ensure(Path.Combine(EngineHost.DataPath, "cache")); } }
        static string Ensure(string dir)
        {
            try { Directory.CreateDirectory(dir); } catch (Exception) { }
            return dir;
        }
    }
}
