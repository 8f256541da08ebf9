/*
 * Reads a Pix balance reply: cash as a 64-bit value, a token, and the nested session's cash and
 * token.
 */
using Newtonsoft.Json;
using com.telbeno.common.network;

namespace com.telbeno.cabinet.network
{
    public sealed class PixGetBalanceAnswer : Response
    {
        [JsonProperty("cash")]
        public long Cash { get; set; }

        [JsonProperty("token")]
        public string Token { get; set; }
        
        [JsonProperty("session")]
        public SessionDataAnswer Session { get; set; }
    }
}
