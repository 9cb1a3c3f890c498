// Stand-in for the Unity engine (no engine on this machine): the clock, 60 frames a second, advanced by PlayerLoop.
namespace UnityEngine
{
    public static class Time
    {
        internal const float FrameStep = 1f / 60f, FixedStep = 0.02f;
        internal static double now, realNow;
        internal static bool inFixedStep;

        public static float timeScale { get; set; } = 1f;
        public static int frameCount { get; internal set; }
        public static float time { get { return (float)now; } }
        public static float realtimeSinceStartup { get { return (float)realNow; } }

        // Inside FixedUpdate (and physics) this is the fixed step, as in Unity.
        public static float deltaTime { get { return inFixedStep ? FixedStep : FrameStep * timeScale; } }

        internal static void Reset()
        {
            now = realNow = 0;
            frameCount = 0;
            timeScale = 1f;
            inFixedStep = false;
        }
    }
}
