// Stand-in for Unity: Time, driven by EngineLoop (fixed frame steps, so runs are repeatable).
namespace UnityEngine
{
    public static class Time
    {
        public static float time { get; internal set; }
        public static float deltaTime { get; internal set; }
        public static float unscaledTime { get; internal set; }
        public static float unscaledDeltaTime { get; internal set; }
        /// <summary>
        /// Only assigned by code inside the assembly and never read from the system clock, unlike
        /// Unity's real time since startup.
        /// </summary>
        public static float realtimeSinceStartup { get; internal set; }
        public static float fixedTime { get; internal set; }
        public static float fixedDeltaTime { get; set; } = 0.02f;
        public static float timeScale { get; set; } = 1f;
        public static int frameCount { get; internal set; }

        internal static void ResetClock()
        {
            time = 0f;
            deltaTime = 0f;
            unscaledTime = 0f;
            unscaledDeltaTime = 0f;
            realtimeSinceStartup = 0f;
            fixedTime = 0f;
            frameCount = 0;
            timeScale = 1f;
        }
    }
}
