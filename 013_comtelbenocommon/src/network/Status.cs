namespace com.telbeno.common.network
{
    /// <summary>
    /// Result of a server reply (Response.resultStatus). OK and SUCCESS are other spellings of ok.
    /// </summary>
    public enum Status
    {
        ok,
        error,
        OK = ok,
        SUCCESS = ok
    }
}
