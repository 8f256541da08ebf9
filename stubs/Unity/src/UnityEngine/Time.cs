// Stands in for the Unity engine: the frame clock, moved on by Engine.Tick.
namespace UnityEngine
{
    public static partial class Time
    {
        /// <summary>
        /// Seconds the last frame took.
        /// </summary>
        public static float deltaTime { get; internal set; }

        /// <summary>
        /// Seconds from the first frame to the start of this one.
        /// </summary>
        public static float time { get; internal set; }

        public static int frameCount { get; internal set; }
    }
}
