/*
 * Holds one shared instance whose construction applies StableNetwork's process-wide defaults, and
 * turns each call into a NetworkRequestState carrying the method, URL, body arguments, timeouts
 * and retry count.
 */
namespace com.telbeno.common.network {
    using System.Collections.Specialized;
    using System.Net.Http;
    using Newtonsoft.Json;

    public class StableNetworkManager {

        public static StableNetworkManager instance = new StableNetworkManager();

        public StableNetworkManager() {
            StableNetwork.configureDefaults();
        }

        /// <summary>
        /// Timeouts in ms, 100000 when not given. Arguments for a body that does not apply are
        /// passed as null.
        /// </summary>
        public NetworkRequestState httpGet(string url, int readwritetimeout = 5000, int maxRetries = 2, int timeout=100000) {
            // GET passes null for the JSON string and both collections.
            return new NetworkRequestState(HttpMethod.Get , url, null, null, null, readwritetimeout, maxRetries, timeout);
        }

        public NetworkRequestState httpPostJson(string url, string jsonPostData, int readwritetimeout = 5000, int maxRetries = 2, int timeout = 100000) {
            // A JSON post passes only the string body and leaves the multipart collections null.
            return new NetworkRequestState(HttpMethod.Post, url, jsonPostData, null, null, readwritetimeout, maxRetries, timeout);
        }

        public NetworkRequestState httpPostMultipart(string url, NameValueCollection values, NameValueCollection files = null, int readwritetimeout = 5000, int maxRetries = 2, int timeout = 100000) {
            return new NetworkRequestState(HttpMethod.Post, url, null, values, files, readwritetimeout, maxRetries, timeout);
        }

    }
}
