// Stand-in for the Unity engine (UnityEngine): Time, advanced by EngineLoop.Step.
namespace UnityEngine
{
    public class Time
    {
        private static int s_FrameCount;

        public static float time { get; private set; }

        public static float deltaTime { get; private set; }

        public static float fixedDeltaTime { get; set; } = 0.02f;

        public static float fixedTime
        {
            get { return time; }
        }

        public static int frameCount
        {
            get { return s_FrameCount; }
        }

        public static float timeScale { get; set; } = 1f;

        // Simulated: the stand-in has no separate real clock.
        public static float realtimeSinceStartup
        {
            get { return time; }
        }

        internal static void Advance(float step)
        {
            s_FrameCount++;
            time = (float)(s_FrameCount * (double)step);
            deltaTime = step;
            fixedDeltaTime = step;
        }
    }
}
