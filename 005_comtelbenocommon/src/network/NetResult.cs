/*
 * Carries the outcome of one HTTP call made by StableNetwork: transport status, HTTP status, body
 * text, retry count and timings. NetworkRequestState hands it to callbacks.
 */
using System;
using System.Net;

namespace com.telbeno.common.network
{
    public class NetResult
    {
        public WebExceptionStatus networkStatus;
        public HttpStatusCode httpStatus;
        public string data;
        public HttpWebResponse webResponse;
        public int retries;
        public DateTime startTime;
        public TimeSpan connectionDuration;
        public TimeSpan totalDuration;
        public bool isDone;

        /// <summary>
        /// A 401 counts as network OK because the server was reached, and NetworkRequestState stops
        /// retrying when this is true. Since &amp;&amp; binds tighter than ||, Success alone is
        /// enough.
        /// </summary>
        public bool isNetworkOK => networkStatus == WebExceptionStatus.Success || networkStatus == WebExceptionStatus.ProtocolError && httpStatus == HttpStatusCode.Unauthorized;
        public bool isNetworkError => !isNetworkOK;

        public bool isHttpStatusOK => httpStatus == HttpStatusCode.OK;
        public bool isHttpStatusError => !isHttpStatusOK;
        public bool isNetworkErrorOrHttpError => isNetworkError || isHttpStatusError;
        public bool isAllOK => isNetworkOK && isHttpStatusOK;

        public T deserialize<T>()
        {
            // Parses the body with Json.NET. data is only filled when a response body was read.
            return Newtonsoft.Json.JsonConvert.DeserializeObject<T>(data);
        }
    }
}
