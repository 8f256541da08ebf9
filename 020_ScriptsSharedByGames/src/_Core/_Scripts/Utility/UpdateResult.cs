namespace _Core._Scripts.Utility
{
    /// <summary>
    /// One step of an animation routine: the value now and the normalised time (0..1) it was
    /// taken at.
    /// </summary>
    public struct UpdateResult<T>
    {
        public T value;
        public float normalizedTime;

        public UpdateResult(T value, float normalizedTime)
        {
            this.value = value;
            this.normalizedTime = normalizedTime;
        }
    }
}
