// Stand-in for UnityEngine.Time: simulated clock, 1/60 s a frame.
namespace UnityEngine
{
    public static class Time
    {
        const float k_Frame = 1f / 60f;
        static double s_Time, s_Unscaled, s_Away;

        public static float timeScale { get; set; } = 1f;
        public static float deltaTime => k_Frame * timeScale;
        public static float time => (float)s_Time;
        public static float unscaledTime => (float)s_Unscaled;
        // keeps running while the app is in the background, as the other clocks do not
        public static float realtimeSinceStartup => (float)(s_Unscaled + s_Away);
        public static int frameCount { get; private set; }

        internal static void Advance()
        {
            frameCount++;
            s_Time += k_Frame * timeScale;
            s_Unscaled += k_Frame;
        }

        internal static void Away(double seconds) { s_Away += seconds; }

        internal static void Reset()
        {
            s_Time = s_Unscaled = s_Away = 0;
            frameCount = 0;
            timeScale = 1f;
        }
    }
}
