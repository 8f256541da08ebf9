namespace _Core._Scripts.Utility
{
    /// <summary>
    /// The clock an animation routine counts on.
    /// </summary>
    public enum EAnimTimeType
    {
        Scaled,
        Unscaled,
    }
}
