// Plain stand-in for the Unity engine (UnityEngine): Time (scaled frame time, set by the frame loop). No part of the game.
namespace UnityEngine
{
    public static class Time
    {
        internal static double timeD;           // scaled time, kept in double so waits don't drift

        public static float deltaTime { get; internal set; }
        public static float fixedDeltaTime { get; internal set; } = 0.02f;
        public static float time => (float)timeD;
        public static int frameCount { get; internal set; }

        public static float timeScale { get; set; } = 1f;

        internal static void Reset()
        {
            timeD = 0;
            timeScale = 1f;
            deltaTime = 0f;
            fixedDeltaTime = 0.02f;
            frameCount = 0;
        }
    }
}
