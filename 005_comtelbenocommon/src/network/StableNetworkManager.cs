/*
 * Shared factory that returns unstarted NetworkRequestState objects for GET, JSON POST and
 * multipart POST. Retries and timeout are left at the constructor defaults. Creating any instance,
 * the static one included, applies StableNetwork.configureDefaults.
 */
using System.Collections.Specialized;
using System.Net.Http;

namespace com.telbeno.common.network
{
    public class StableNetworkManager
    {
        public static StableNetworkManager instance = new StableNetworkManager();

        public StableNetworkManager()
        {
            StableNetwork.configureDefaults();
        }

        public NetworkRequestState httpGet(string url, int readwritetimeout = 3000)
        {
            // Nothing is sent here; the caller still has to start the request with call() or
            // callAndWaitForEnd().
            return new NetworkRequestState(HttpMethod.Get, url, null, null, null, readwritetimeout);
        }

        public NetworkRequestState httpPostJson(string url, string jsonPostData, int readwritetimeout = 3000)
        {
            return new NetworkRequestState(HttpMethod.Post, url, jsonPostData, null, null, readwritetimeout);
        }

        public NetworkRequestState httpPostMultipart(string url, NameValueCollection values, NameValueCollection files = null, int readwritetimeout = 3000)
        {
            return new NetworkRequestState(HttpMethod.Post, url, null, values, files, readwritetimeout);
        }
    }
}
