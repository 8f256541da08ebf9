/*
 * Reads a reply holding cash, token and session data plus a nested pixResponse, whose body
 * PixResponseAnswer parses separately from its own body JSON.
 */
using Newtonsoft.Json;
using com.telbeno.common.network;

namespace com.telbeno.cabinet.network
{
    public class PixInAnswer : Response
    {
        [JsonProperty("cash")]
        public int Cash { get; set; }

        [JsonProperty("token")]
        public string Token { get; set; }
        
        [JsonProperty("session")]
        public SessionDataAnswer Session { get; set; }

        [JsonProperty("pixResponse")]
        public PixResponseAnswer PixResponseAnswer { get; set; }
    }
}
