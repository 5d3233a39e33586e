// Stand-in for the Unity engine: UnityEngine.Time, advanced by the EngineLoop.
using System.Diagnostics;

namespace UnityEngine
{
    public static class Time
    {
        static readonly Stopwatch s_clock = Stopwatch.StartNew();
        internal static bool s_realTime;
        static float s_unscaledTime;
        // Time that fixed frames stood for after a real-time run: they advance the real-time clock as well.
        internal static float s_fixedFramesTime;

        public static float time { get; private set; }
        public static float deltaTime { get; private set; }
        public static float unscaledTime { get { return s_unscaledTime; } }
        public static float unscaledDeltaTime { get; private set; }
        public static float timeScale { get; set; } = 1f;
        public static int frameCount { get; private set; }
        public static int renderedFrameCount { get { return frameCount; } }
        /// <summary>
        /// With real time off this reads the game's unscaled time, not a clock, unlike Unity, which
        /// always reads real elapsed time.
        /// </summary>
        public static float realtimeSinceStartup { get { return s_realTime ? (float)s_clock.Elapsed.TotalSeconds + s_fixedFramesTime : s_unscaledTime; } }

        internal static void Advance(float dt)
        {
            frameCount++;
            unscaledDeltaTime = dt;
            s_unscaledTime += dt;
            deltaTime = dt * timeScale;
            time += deltaTime;
        }

        internal static void Reset()
        {
            s_realTime = false;
            s_fixedFramesTime = 0f;
            time = 0f; deltaTime = 0f; s_unscaledTime = 0f; unscaledDeltaTime = 0f; timeScale = 1f; frameCount = 0;
        }
    }
}
