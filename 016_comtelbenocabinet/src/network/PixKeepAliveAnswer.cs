/*
 * Reads a keep-alive reply with a top-level cash value and a nested pixResponse. That nested
 * Response's DeserializeBody override parses its BodyJson into BodyData, which holds an action
 * mode, a balance and a keep interval.
 */
using Newtonsoft.Json;
using com.telbeno.common.network;

namespace com.telbeno.cabinet.network
{
    public sealed class PixKeepAliveAnswer : Response
    {
        [JsonProperty("cash")]
        public int Cash { get; set; }

        [JsonProperty("pixResponse")]
        public PixResponseData PixResponse { get; set; }

        public class PixResponseData : Response
        {
            public BodyData Body { get; set; }

            protected override void DeserializeBody()
            {
                Body = JsonConvert.DeserializeObject<BodyData>(BodyJson);
            }

            public class BodyData : Response
            {
                [JsonProperty("actionmode")]
                public string ActionMode { get; set; }

                /// <summary>
                /// Balance arrives here as a string, unlike the integer balances in the other
                /// replies.
                /// </summary>
                [JsonProperty("balance")]
                public string Balance { get; set; }

                [JsonProperty("keepinterval")]
                public int KeepInterval { get; set; }
            }
        }
    }
}
