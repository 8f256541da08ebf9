namespace Bradatec.LibQLed
{
    /// <summary>
    /// Reads the int results of the native calls: zero is success and every error is negative
    /// (see LibQLedResultCode).
    /// </summary>
    public static class LibQLedResult
    {
        public static bool IsError(int result)
        {
            return result < 0;
        }
    }
}
