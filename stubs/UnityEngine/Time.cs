// Stand-in for the Unity engine: Time, the game clock the frame loop advances (scaled and unscaled,
// fixed steps, frame count).
namespace UnityEngine
{
    public static class Time
    {
        internal static double frameTime, fixedTimeD, unscaledTimeD;
        static float frameDelta, unscaledDelta;

        // Inside FixedUpdate, time and deltaTime are those of the fixed step, as in the engine.
        public static float time { get { return (float)(Engine.inFixedStep ? fixedTimeD : frameTime); } }
        public static float deltaTime { get { return Engine.inFixedStep ? fixedDeltaTime : frameDelta; } }
        public static float fixedDeltaTime { get; set; } = 0.02f;
        public static float unscaledDeltaTime { get { return unscaledDelta; } }
        public static float unscaledTime { get { return (float)unscaledTimeD; } }
        public static float timeScale { get; set; } = 1f;
        public static int frameCount { get; private set; }

        internal static void BeginFrame(float realDelta)
        {
            frameCount++;
            unscaledDelta = realDelta;
            unscaledTimeD += realDelta;
            frameDelta = realDelta * timeScale;
            frameTime += frameDelta;
        }

        internal static void Reset()
        {
            frameTime = fixedTimeD = unscaledTimeD = 0;
            frameDelta = unscaledDelta = 0f;
            fixedDeltaTime = 0.02f;
            timeScale = 1f;
            frameCount = 0;
        }
    }
}
