// Stand-in for Unity's Time: a simulated fixed frame of 1/60 s of real time, scaled by timeScale.
namespace UnityEngine
{
    public static class Time
    {
        internal const double Frame = 1.0 / 60.0;
        internal static double scaledTime, realTime;

        public static float timeScale { get; set; } = 1f;
        public static float fixedDeltaTime { get; set; } = 0.02f;
        public static float deltaTime { get; private set; } = (float)Frame;
        public static float unscaledDeltaTime { get; private set; } = (float)Frame;
        public static int frameCount { get; private set; }
        public static float realtimeSinceStartup => (float)realTime;

        internal static void BeginFrame()
        {
            frameCount++;
            unscaledDeltaTime = (float)Frame;
            // Every frame lasts exactly 1/60 s here, unlike Unity, where deltaTime follows the
            // measured frame time.
            deltaTime = (float)(Frame * timeScale);
            scaledTime += Frame * timeScale;
            realTime += Frame;
        }

        internal static void Reset()
        {
            scaledTime = realTime = 0;
            frameCount = 0;
            timeScale = 1f;
            fixedDeltaTime = 0.02f;
            deltaTime = unscaledDeltaTime = (float)Frame;
        }
    }
}
