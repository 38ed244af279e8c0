// Stand-in for UnityEngine.PlayerPrefs (Unity engine): in memory; Save writes a json file when EngineHost.DataPath was set.
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json.Linq;

namespace UnityEngine
{
    public static class PlayerPrefs
    {
        static readonly Dictionary<string, object> s_Values = new Dictionary<string, object>();
        const string FileName = "playerprefs.json";

        public static void SetInt(string key, int value) { s_Values[key] = value; }
        public static void SetFloat(string key, float value) { s_Values[key] = value; }
        public static void SetString(string key, string value) { s_Values[key] = value ?? ""; }
        public static int GetInt(string key) { return GetInt(key, 0); }
        public static int GetInt(string key, int defaultValue)
        {
            object v;
            return s_Values.TryGetValue(key, out v) && v is int ? (int)v : defaultValue;
        }
        public static float GetFloat(string key) { return GetFloat(key, 0f); }
        public static float GetFloat(string key, float defaultValue)
        {
            object v;
            return s_Values.TryGetValue(key, out v) && v is float ? (float)v : defaultValue;
        }
        public static string GetString(string key) { return GetString(key, ""); }
        public static string GetString(string key, string defaultValue)
        {
            object v;
            return s_Values.TryGetValue(key, out v) && v is string ? (string)v : defaultValue;
        }
        public static bool HasKey(string key) { return s_Values.ContainsKey(key); }
        public static void DeleteKey(string key) { s_Values.Remove(key); }
        public static void DeleteAll() { s_Values.Clear(); }

        /// <summary>
        /// Unity's Save writes to the platform's own store, such as the registry on Windows; this
        /// one writes a json file with a type tag for each key, and writes nothing before
        /// s_DataPathSet.
        /// </summary>
        public static void Save()
        {
            if (!EngineHost.s_DataPathSet) return;
            JObject o = new JObject();
            foreach (KeyValuePair<string, object> kv in s_Values)
            {
                JObject e = new JObject();
                e["t"] = kv.Value is int ? "i" : kv.Value is float ? "f" : "s";
                e["v"] = JToken.FromObject(kv.Value);
                o[kv.Key] = e;
            }
            Directory.CreateDirectory(EngineHost.DataPath);
            File.WriteAllText(Path.Combine(EngineHost.DataPath, FileName), o.ToString());
        }

        internal static void LoadFrom(string folder)
        {
            string file = Path.Combine(folder, FileName);
            if (!File.Exists(file)) return;
            try
            {
                foreach (KeyValuePair<string, JToken> kv in JObject.Parse(File.ReadAllText(file)))
                {
                    string t = (string)kv.Value["t"];
                    JToken v = kv.Value["v"];
                    if (t == "i") s_Values[kv.Key] = (int)v;
                    else if (t == "f") s_Values[kv.Key] = (float)v;
                    else s_Values[kv.Key] = (string)v;
                }
            }
            catch (System.Exception e) { Debug.LogWarning("PlayerPrefs: can't read " + file + ": " + e.Message); }
        }

        internal static void Clear() { s_Values.Clear(); }
    }
}
