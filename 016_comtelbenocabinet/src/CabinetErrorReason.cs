namespace com.telbeno.cabinet
{
    /// <summary>
    /// The message and error description of a Response the cabinet makes itself when a request
    /// got no answer (OFFLINE) or ran out of time (TIMEOUT).
    /// </summary>
    public static class CabinetErrorReason
    {
        public const string OFFLINE = "OFFLINE";
        public const string TIMEOUT = "TIMEOUT";
    }
}
