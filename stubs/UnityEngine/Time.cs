// Stand-in for UnityEngine.Time: the clocks that PlayerLoop advances each frame (simulated, not wall-clock).
namespace UnityEngine
{
    public static class Time
    {
        static double now, fixedNow;
        static float frameDelta, unscaledFrameDelta;
        static bool inFixedStep;

        public static float timeScale { get; set; } = 1f;
        public static float fixedDeltaTime { get; set; } = 0.02f;
        public static int frameCount { get; private set; }

        // Inside FixedUpdate Unity reports the fixed step and the fixed clock.
        public static float time { get { return (float)(inFixedStep ? fixedNow : now); } }
        public static float deltaTime { get { return inFixedStep ? fixedDeltaTime : frameDelta; } }
        public static float unscaledDeltaTime { get { return unscaledFrameDelta; } }

        internal static double timeExact { get { return inFixedStep ? fixedNow : now; } }

        internal static void BeginFrame(float realDelta)
        {
            frameCount++;
            unscaledFrameDelta = realDelta;
            frameDelta = realDelta * timeScale;
            now += frameDelta;
        }

        // Runs one fixed step per fixedDeltaTime of game time that has passed.
        internal static bool NextFixedStep()
        {
            if (fixedDeltaTime <= 0f || fixedNow + fixedDeltaTime > now + 1e-7) return false;
            fixedNow += fixedDeltaTime;
            inFixedStep = true;
            return true;
        }
        internal static void EndFixedStep() { inFixedStep = false; }

        internal static void Reset()
        {
            now = fixedNow = 0;
            frameDelta = unscaledFrameDelta = 0f;
            frameCount = 0;
            inFixedStep = false;
            timeScale = 1f;
        }
    }
}
