// Stand-in for UnityEngine (Unity engine): plain, enough for the game's code to run. Caching, Handheld, Social,
// Gradient, AnimationCurve and AssetBundle.
using System;
using System.Collections.Generic;
using UnityEngine.SocialPlatforms;

namespace UnityEngine
{
    // Downloaded asset bundles are not cached here.
    public sealed class Caching
    {
        public static bool ClearCache() { return true; }
        public static bool CleanCache() { return true; }
        public static bool IsVersionCached(string url, int version) { return false; }
        public static bool ready { get { return true; } }
        public static bool enabled { get; set; } = true;
        public static long maximumAvailableDiskSpace { get; set; } = long.MaxValue;
        public static long spaceOccupied { get { return 0; } }
    }

    public sealed class Handheld
    {
        /// <summary>
        /// Vibrate, ClearShaderCache and the activity indicator calls do nothing here, and
        /// PlayFullScreenMovie shows nothing and returns false at once; on a handheld device Unity
        /// acts on each of them.
        /// </summary>
        public static void Vibrate() { }
        public static void ClearShaderCache() { }
        public static bool PlayFullScreenMovie(string path) { return false; }
        public static void SetActivityIndicatorStyle(int style) { }
        public static void StartActivityIndicator() { }
        public static void StopActivityIndicator() { }
    }

    // No social platform (Game Center / Play Games) here: the local user never signs in and reports fail.
    public static class Social
    {
        static readonly LocalUserSinPlataforma usuario = new LocalUserSinPlataforma();

        public static ILocalUser localUser { get { return usuario; } }
        public static void ReportProgress(string achievementID, double progress, Action<bool> callback) { if (callback != null) callback(false); }
        public static void ReportScore(long score, string board, Action<bool> callback) { if (callback != null) callback(false); }
        public static void ShowAchievementsUI() { }
        public static void ShowLeaderboardUI() { }

        sealed class LocalUserSinPlataforma : ILocalUser
        {
            public void Authenticate(Action<bool> callback) { if (callback != null) callback(false); }
            public void Authenticate(Action<bool, string> callback) { if (callback != null) callback(false, "No social platform"); }
            public bool authenticated { get { return false; } }
            public bool underage { get { return false; } }
            public string userName { get { return ""; } }
            public string id { get { return "0"; } }
            public bool isFriend { get { return false; } }
        }
    }

    public struct GradientColorKey
    {
        public Color color;
        public float time;
        public GradientColorKey(Color col, float time) { color = col; this.time = time; }
    }

    public struct GradientAlphaKey
    {
        public float alpha;
        public float time;
        public GradientAlphaKey(float alpha, float time) { this.alpha = alpha; this.time = time; }
    }

    // Colour and alpha keys, blended linearly (Unity's default: white to white).
    public class Gradient
    {
        GradientColorKey[] clavesColor = { new GradientColorKey(Color.white, 0f), new GradientColorKey(Color.white, 1f) };
        GradientAlphaKey[] clavesAlfa = { new GradientAlphaKey(1f, 0f), new GradientAlphaKey(1f, 1f) };

        public GradientColorKey[] colorKeys { get { return (GradientColorKey[])clavesColor.Clone(); } set { if (value != null && value.Length > 0) clavesColor = Ordenadas(value); } }
        public GradientAlphaKey[] alphaKeys { get { return (GradientAlphaKey[])clavesAlfa.Clone(); } set { if (value != null && value.Length > 0) clavesAlfa = Ordenadas(value); } }

        public void SetKeys(GradientColorKey[] colorKeys, GradientAlphaKey[] alphaKeys)
        {
            this.colorKeys = colorKeys;
            this.alphaKeys = alphaKeys;
        }

        static GradientColorKey[] Ordenadas(GradientColorKey[] k) { var c = (GradientColorKey[])k.Clone(); Array.Sort(c, (a, b) => a.time.CompareTo(b.time)); return c; }
        static GradientAlphaKey[] Ordenadas(GradientAlphaKey[] k) { var c = (GradientAlphaKey[])k.Clone(); Array.Sort(c, (a, b) => a.time.CompareTo(b.time)); return c; }

        public Color Evaluate(float time)
        {
            time = Mathf.Clamp01(time);
            Color c = clavesColor[0].color;
            for (int i = 0; i < clavesColor.Length; i++)
            {
                if (time <= clavesColor[i].time)
                {
                    if (i == 0) { c = clavesColor[0].color; break; }
                    GradientColorKey a = clavesColor[i - 1], b = clavesColor[i];
                    float t = b.time > a.time ? (time - a.time) / (b.time - a.time) : 0f;
                    c = Color.LerpUnclamped(a.color, b.color, t);
                    break;
                }
                c = clavesColor[i].color;
            }
            float alfa = clavesAlfa[0].alpha;
            for (int i = 0; i < clavesAlfa.Length; i++)
            {
                if (time <= clavesAlfa[i].time)
                {
                    if (i == 0) { alfa = clavesAlfa[0].alpha; break; }
                    GradientAlphaKey a = clavesAlfa[i - 1], b = clavesAlfa[i];
                    float t = b.time > a.time ? (time - a.time) / (b.time - a.time) : 0f;
                    alfa = a.alpha + (b.alpha - a.alpha) * t;
                    break;
                }
                alfa = clavesAlfa[i].alpha;
            }
            c.a = alfa;
            return c;
        }
    }

    public struct Keyframe
    {
        public float time { get; set; }
        public float value { get; set; }
        public float inTangent { get; set; }
        public float outTangent { get; set; }
        public Keyframe(float time, float value) : this() { this.time = time; this.value = value; }
        public Keyframe(float time, float value, float inTangent, float outTangent) : this()
        {
            this.time = time; this.value = value; this.inTangent = inTangent; this.outTangent = outTangent;
        }
    }

    // A curve of keys; Evaluate interpolates between the two keys around the time (clamped at the ends).
    public class AnimationCurve
    {
        List<Keyframe> claves = new List<Keyframe>();

        public AnimationCurve() { }
        public AnimationCurve(params Keyframe[] keys) { if (keys != null) { claves.AddRange(keys); Ordenar(); } }

        public Keyframe[] keys { get { return claves.ToArray(); } set { claves = new List<Keyframe>(value ?? new Keyframe[0]); Ordenar(); } }
        public int length { get { return claves.Count; } }
        public Keyframe this[int index] { get { return claves[index]; } }
        /// <summary>
        /// Both wrap modes are stored, but Evaluate never reads them: before the first key and
        /// after the last it always returns that end key's value, as ClampForever does, whereas
        /// Unity repeats the curve for Loop and mirrors it for PingPong.
        /// </summary>
        public WrapMode preWrapMode { get; set; } = WrapMode.ClampForever;
        public WrapMode postWrapMode { get; set; } = WrapMode.ClampForever;

        void Ordenar() { claves.Sort((a, b) => a.time.CompareTo(b.time)); }

        public int AddKey(float time, float value) { return AddKey(new Keyframe(time, value)); }
        public int AddKey(Keyframe key)
        {
            foreach (Keyframe k in claves) if (k.time == key.time) return -1;
            claves.Add(key);
            Ordenar();
            return claves.IndexOf(key);
        }
        public void RemoveKey(int index) { claves.RemoveAt(index); }
        public int MoveKey(int index, Keyframe key) { claves.RemoveAt(index); claves.Add(key); Ordenar(); return claves.IndexOf(key); }

        public float Evaluate(float time)
        {
            if (claves.Count == 0) return 0f;
            if (time <= claves[0].time) return claves[0].value;
            Keyframe ultima = claves[claves.Count - 1];
            if (time >= ultima.time) return ultima.value;
            for (int i = 1; i < claves.Count; i++)
            {
                Keyframe a = claves[i - 1], b = claves[i];
                if (time <= b.time)
                {
                    // Hermite between the two keys with their tangents (as Unity evaluates a curve).
                    float dt = b.time - a.time;
                    if (dt <= 0f) return b.value;
                    float t = (time - a.time) / dt, t2 = t * t, t3 = t2 * t;
                    return (2f * t3 - 3f * t2 + 1f) * a.value + (t3 - 2f * t2 + t) * a.outTangent * dt
                         + (-2f * t3 + 3f * t2) * b.value + (t3 - t2) * b.inTangent * dt;
                }
            }
            return ultima.value;
        }

        public static AnimationCurve Linear(float timeStart, float valueStart, float timeEnd, float valueEnd)
        {
            float pendiente = timeEnd != timeStart ? (valueEnd - valueStart) / (timeEnd - timeStart) : 0f;
            return new AnimationCurve(new Keyframe(timeStart, valueStart, 0f, pendiente), new Keyframe(timeEnd, valueEnd, pendiente, 0f));
        }
        public static AnimationCurve EaseInOut(float timeStart, float valueStart, float timeEnd, float valueEnd)
        {
            return new AnimationCurve(new Keyframe(timeStart, valueStart, 0f, 0f), new Keyframe(timeEnd, valueEnd, 0f, 0f));
        }
        public static AnimationCurve Constant(float timeStart, float timeEnd, float value)
        {
            return new AnimationCurve(new Keyframe(timeStart, value), new Keyframe(timeEnd, value));
        }
    }
}

namespace UnityEngine.SocialPlatforms
{
    public interface IUserProfile
    {
        string userName { get; }
        string id { get; }
        bool isFriend { get; }
    }

    public interface ILocalUser : IUserProfile
    {
        void Authenticate(System.Action<bool> callback);
        void Authenticate(System.Action<bool, string> callback);
        bool authenticated { get; }
        bool underage { get; }
    }
}
