// Stand-in for the Unity engine (UnityEngine): Time, advanced by EngineLoop.Step.
namespace UnityEngine
{
    public class Time
    {
        private static int s_FrameCount;

        public static float time { get; private set; }

        public static float deltaTime { get; private set; }

        public static float fixedDeltaTime { get; set; } = 0.02f;

        public static int frameCount
        {
            get { return s_FrameCount; }
        }

        internal static void Advance(float step)
        {
            s_FrameCount++;
            time = (float)(s_FrameCount * (double)step);
            deltaTime = step;
            // Any value assigned to fixedDeltaTime is overwritten every frame. Unity keeps the
            // assigned value.
            fixedDeltaTime = step;
        }
    }
}
