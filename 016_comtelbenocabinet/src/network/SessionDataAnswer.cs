/*
 * Carries a session's cash and token, nested inside the balance, in and out replies.
 */
using Newtonsoft.Json;

namespace com.telbeno.cabinet.network
{
    public sealed class SessionDataAnswer
    {
        [JsonProperty("cash")]
        public int Cash { get; set; }

        [JsonProperty("token")]
        public string Token { get; set; }
    }
}
