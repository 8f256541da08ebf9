/*
 * Holds a network failure flag, an HTTP status code and a message.
 */
namespace com.telbeno.common.network
{
    public class HttpError
    {
        public bool networkError = false;
        public long httpCode = 0;
        public string message;
    }
}
