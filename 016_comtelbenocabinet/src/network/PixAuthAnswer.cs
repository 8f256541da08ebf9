/*
 * Carries the Pix auth reply: a session token and the keep-alive interval read from keepinterval.
 */
using Newtonsoft.Json;
using com.telbeno.common.network;

namespace com.telbeno.cabinet.network {
    public class PixAuthAnswer : Response {
        [JsonProperty("token")]
        public string Token { get; set; }
        [JsonProperty("keepinterval")]
        public int Keepinterval { get; set; }
    }
}
