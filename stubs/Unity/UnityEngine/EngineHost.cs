// Stand-in for what Unity's player does around the game's scripts (Unity engine): the scene table, building scene
// objects, and the frame loop that the example program and the tests drive.
using System;
using System.Diagnostics;
using System.IO;
using System.Threading;

namespace UnityEngine
{
    public static class EngineHost
    {
        static string s_DataPath;
        internal static bool s_DataPathSet;

        // The scene table: scene name -> builder that creates that scene's root objects.
        public static void RegisterScene(string sceneName, Action build)
        {
            if (!Engine.s_Scenes.ContainsKey(sceneName)) Engine.s_SceneOrder.Add(sceneName);
            Engine.s_Scenes[sceneName] = build;
        }

        // Loads a scene now (as Application.LoadLevel does at the end of a frame).
        public static void LoadScene(string sceneName) { Engine.LoadNow(sceneName, false); }

        public static GameObject CreateSceneObject(string name, GameObject parent, params Type[] components)
        {
            return CreateSceneObject(name, parent, true, components);
        }

        // A scene object as a scene file would hold it; null serialized engine/NGUI fields get placeholders.
        // Awake/OnEnable run when the scene builder (or this call, outside a builder) returns.
        public static GameObject CreateSceneObject(string name, GameObject parent, bool active, params Type[] components)
        {
            Engine.BeginDefer();
            try
            {
                GameObject go = new GameObject(name, active, false);
                if (!ReferenceEquals(parent, null)) go.transform.SetParent(parent.transform, false);
                if (components != null)
                    foreach (Type t in components) go.AddComponent(t);
                foreach (Component c in go.m_Components.ToArray())
                    if (!(c is Transform)) Engine.FillPlaceholders(c, 1);
                return go;
            }
            finally { Engine.EndDefer(); }
        }

        // One frame: pending Starts, Update, Invokes, coroutines, LateUpdate, OnGUI, WaitForEndOfFrame, Destroy, level loads.
        public static void Step(float deltaTime = 1f / 30f)
        {
            WaitForRequests();
            Engine.Frame(deltaTime);
        }

        static void WaitForRequests()
        {
            if (WWW.s_InFlight <= 0) return;
            Stopwatch sw = Stopwatch.StartNew();
            while (WWW.s_InFlight > 0 && sw.Elapsed.TotalSeconds < 30) Thread.Sleep(1);
        }

        /// <summary>The fingers on the screen from now on (none: lifted); Input reads them as a phone would.</summary>
        public static void SetTouches(params Touch[] touches)
        {
            Input.s_Toques = touches ?? new Touch[0];
        }

        /// <summary>IMGUI: what the last OnGUI pass drew ("label", [botón texto], [campo n "texto"]).</summary>
        public static string[] ControlesGUI() { return GUI.s_Controles.ToArray(); }

        /// <summary>IMGUI: in the next OnGUI pass the button with that text is clicked, or field n (as ControlesGUI numbers it) gets that text.</summary>
        public static void PulsarGUI(string boton) { GUI.s_Boton = boton; }
        public static void EscribirGUI(int campo, string texto) { GUI.s_Campo = campo; GUI.s_Texto = texto; }

        public static void Run(float seconds)
        {
            double end = Time.s_UnscaledTime + seconds - 1e-6;
            while (Time.s_UnscaledTime < end) Step();
        }

        public static bool RunUntil(Func<bool> condition, float maxSeconds)
        {
            double end = Time.s_UnscaledTime + maxSeconds;
            while (!condition())
            {
                if (Time.s_UnscaledTime >= end) return false;
                Step();
            }
            return true;
        }

        // For tests: destroy everything, clear PlayerPrefs and pending work, Time back to 0.
        public static void Reset()
        {
            Engine.ResetAll();
            PlayerPrefs.Clear();
            Resources.ClearCache();
            Time.Reset();
            Input.s_Toques = new Touch[0];
            GUI.s_Controles.Clear();
            Application.s_LoadedLevelName = "";
            Application.s_LoadedLevel = -1;
            QuitRequested = false;
        }

        // Application.persistentDataPath / dataPath (default: a temp folder). Setting it reads saved PlayerPrefs from there.
        public static string DataPath
        {
            get { return s_DataPath ?? (s_DataPath = Path.Combine(Path.GetTempPath(), "balf_engine_data")); }
            set
            {
                s_DataPath = value;
                s_DataPathSet = value != null;
                if (value != null) PlayerPrefs.LoadFrom(value);
            }
        }

        // Application.Quit was called.
        public static bool QuitRequested { get; internal set; }
    }
}
