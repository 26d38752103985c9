// Part of the Unity engine stand-in (stubs/UnityEngine): game time, advanced only by PlayerLoop.Tick.
namespace UnityEngine
{
    public static class Time
    {
        static float s_TimeScale = 1f;

        // Seconds of game time (scaled) at the start of this frame.
        public static float time { get; private set; }
        // The scaled length of this frame.
        public static float deltaTime { get; private set; }
        public static float unscaledTime { get; private set; }
        public static float unscaledDeltaTime { get; private set; }
        // Unscaled seconds since start; here it is the sum of the ticks, not the wall clock.
        public static float realtimeSinceStartup { get; private set; }
        public static int frameCount { get; private set; }

        public static float timeScale
        {
            get { return s_TimeScale; }
            set { s_TimeScale = value < 0f ? 0f : value; }
        }

        internal static void Advance(float unscaled)
        {
            frameCount++;
            unscaledDeltaTime = unscaled;
            unscaledTime += unscaled;
            realtimeSinceStartup += unscaled;
            deltaTime = unscaled * s_TimeScale;
            time += deltaTime;
        }

        internal static void Reset()
        {
            time = 0f;
            deltaTime = 0f;
            unscaledTime = 0f;
            unscaledDeltaTime = 0f;
            realtimeSinceStartup = 0f;
            frameCount = 0;
            s_TimeScale = 1f;
        }
    }
}
