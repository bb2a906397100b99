// Stand-in for UnityEngine.Time (Unity can't be had here): simulated time that StandInHost.Frame advances by a fixed
// 1/60 s of unscaled time per frame; timeScale scales deltaTime and time (0 stops them).
namespace UnityEngine
{
    public static class Time
    {
        internal static float scaledDelta, unscaledDelta, timeField, unscaledTimeField, fixedTimeField;
        internal static bool inFixedStep;
        internal static int frame;
        static float scale = 1f, fixedDelta = 0.02f;

        public static float deltaTime => inFixedStep ? fixedDelta : scaledDelta;
        public static float unscaledDeltaTime => unscaledDelta;
        public static float time => inFixedStep ? fixedTimeField : timeField;
        internal static float unscaledTime => unscaledTimeField;
        public static float realtimeSinceStartup => unscaledTimeField;
        public static int frameCount => frame;
        public static float timeScale { get => scale; set => scale = value < 0 ? 0 : value; }
        public static float fixedDeltaTime { get => fixedDelta; set => fixedDelta = value <= 0 ? 0.0001f : value; }

        internal static void Reset()
        {
            scaledDelta = unscaledDelta = timeField = unscaledTimeField = fixedTimeField = 0;
            frame = 0; scale = 1f; fixedDelta = 0.02f; inFixedStep = false;
        }
    }
}
