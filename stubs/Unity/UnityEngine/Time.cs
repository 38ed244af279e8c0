// Stand-in for UnityEngine.Time (Unity engine): simulated time that follows the frames EngineHost.Step runs.
namespace UnityEngine
{
    public static class Time
    {
        internal static double s_Time;            // scaled
        internal static double s_UnscaledTime;
        internal static double s_LevelLoadTime;
        static float s_DeltaTime, s_UnscaledDeltaTime;
        static int s_FrameCount;
        static float s_TimeScale = 1f;
        static float s_FixedDeltaTime = 0.02f;

        public static float time { get { return (float)s_Time; } }
        public static float deltaTime { get { return s_DeltaTime; } }
        public static float unscaledTime { get { return (float)s_UnscaledTime; } }
        public static float unscaledDeltaTime { get { return s_UnscaledDeltaTime; } }
        /// <summary>
        /// This stub gives the simulated unscaled time, which advances only when Advance is called,
        /// unlike Unity, which reports real elapsed time.
        /// </summary>
        public static float realtimeSinceStartup { get { return (float)s_UnscaledTime; } }
        public static float timeSinceLevelLoad { get { return (float)(s_Time - s_LevelLoadTime); } }
        public static float smoothDeltaTime { get { return s_DeltaTime; } }
        public static float fixedTime { get { return (float)s_Time; } }
        public static int frameCount { get { return s_FrameCount; } }
        public static float timeScale { get { return s_TimeScale; } set { s_TimeScale = value < 0f ? 0f : value; } }
        public static float fixedDeltaTime { get { return s_FixedDeltaTime; } set { s_FixedDeltaTime = value; } }
        public static float maximumDeltaTime { get; set; }

        internal static void Advance(float dt)
        {
            s_FrameCount++;
            s_UnscaledDeltaTime = dt;
            s_DeltaTime = dt * s_TimeScale;
            s_UnscaledTime += dt;
            s_Time += s_DeltaTime;
        }

        internal static void Reset()
        {
            s_Time = 0; s_UnscaledTime = 0; s_LevelLoadTime = 0;
            s_DeltaTime = 0f; s_UnscaledDeltaTime = 0f; s_FrameCount = 0;
            s_TimeScale = 1f; s_FixedDeltaTime = 0.02f;
        }
    }
}
