namespace com.telbeno.common.storage
{
    /// <summary>
    /// What a SecurityException reports. SECURE_STORAGE_ERROR is 0, so an exception thrown
    /// without a type counts as a secure-storage error.
    /// </summary>
    public enum SecurityExceptionType
    {
        SECURE_STORAGE_ERROR,
        HARDWARE_ERROR
    }
}
