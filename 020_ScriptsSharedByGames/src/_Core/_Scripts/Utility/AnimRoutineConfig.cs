namespace _Core._Scripts.Utility
{
    /// <summary>
    /// What an animation routine runs: from, to, seconds, clock, a delay before it starts, whether
    /// it starts over at the end, and its speed (2 runs twice as fast).
    /// </summary>
    public class AnimRoutineConfig<T>
    {
        public T from;
        public T to;
        public float duration;
        public EAnimTimeType timeType;
        public float delay;
        public bool loop;
        public float speed = 1f;
    }
}
