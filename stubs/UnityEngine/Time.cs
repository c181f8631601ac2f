// Stands in for the engine's Time: a fixed frame step scaled by timeScale.
namespace UnityEngine
{
    public static class Time
    {
        internal const float Step = 1f / 30f;
        internal static double _time;
        internal static double _levelStart;
        internal static bool _inFixedUpdate;

        public static float timeScale { get; set; } = 1f;

        /// <summary>
        /// Starts at the frame step, where the engine's default is 0.02 seconds.
        /// </summary>
        public static float fixedDeltaTime { get; set; } = Step;

        public static float deltaTime
        {
            get { return _inFixedUpdate ? fixedDeltaTime : Step * timeScale; }
        }

        public static float time
        {
            get { return (float)_time; }
        }

        public static float timeSinceLevelLoad
        {
            get { return (float)(_time - _levelStart); }
        }
    }
}
