// Stand-in for Unity's Time: advanced only by Engine.Step, so every run is repeatable.
namespace UnityEngine
{
    public static class Time
    {
        static float s_timeScale = 1f;

        public static float time { get; private set; }
        public static float deltaTime { get; private set; }
        public static float unscaledTime { get; private set; }
        public static float unscaledDeltaTime { get; private set; }
        public static float realtimeSinceStartup { get; private set; }
        public static float fixedDeltaTime { get; set; } = 0.02f;
        public static int frameCount { get; private set; }
        public static float timeScale { get { return s_timeScale; } set { s_timeScale = Mathf.Max(0f, value); } }

        internal static void Advance(float dt)
        {
            frameCount++;
            unscaledDeltaTime = dt;
            // No cap is applied here, whereas Unity limits deltaTime to Time.maximumDeltaTime.
            deltaTime = dt * s_timeScale;
            time += deltaTime;
            unscaledTime += dt;
            realtimeSinceStartup += dt;
        }

        internal static void Reset()
        {
            time = deltaTime = unscaledTime = unscaledDeltaTime = realtimeSinceStartup = 0f;
            frameCount = 0;
            s_timeScale = 1f;
            fixedDeltaTime = 0.02f;
        }
    }
}
