/*
 * Reads a reply with cash, token, session and a nested pixResponse. The nested ResponseData parses
 * its BodyJson into BodyData. BodyData's message field is itself a JSON string, which its
 * deserialization hook parses a second time into TransactionDetails.
 */
using Newtonsoft.Json;
using com.telbeno.common.network;

namespace com.telbeno.cabinet.network
{
    public class PixOutAnswer : Response
    {
        [JsonProperty("cash")]
        public long Cash { get; set; }

        [JsonProperty("token")] 
        public string Token { get; set; }
        
        [JsonProperty("session")]
        public SessionDataAnswer Session { get; set; }

        [JsonProperty("pixResponse")]
        public ResponseData PixResponse { get; set; }

        public class ResponseData : Response
        {
            public BodyData Body { get; set; }

            protected override void DeserializeBody()
            {
                Body = JsonConvert.DeserializeObject<BodyData>(BodyJson);
            }
        }

        public class BodyData : Response
        {
            [JsonProperty("message")]
            public string MessageString { get; set; }

            [JsonProperty("answer")]
            public object Answer { get; set; }
            
            public TransactionDetails Message { get; set; }

            /// <summary>
            /// Runs after BodyData is populated. A null, empty or whitespace message leaves Message
            /// null. Otherwise the string is parsed with Newtonsoft; a parse failure is logged with
            /// the raw text and also leaves Message null, so callers must check it.
            /// </summary>
            protected override void OnDeserializedInternal(System.Runtime.Serialization.StreamingContext context)
            {
                if (!string.IsNullOrWhiteSpace(MessageString))
                {
                    try {
                        Message = JsonConvert.DeserializeObject<TransactionDetails>(MessageString);
                    }
                    catch (System.Exception e) {
                        common.log.Log.Logger.EXCEPTION(common.log.LogCategory.CABINET_NETWORK, e, "FAILED DESERIALIZING MessageString: ", MessageString);
                    }
                }
            }

            /// <summary>
            /// Filled by Newtonsoft in OnDeserializedInternal, which does not read System.Text.Json
            /// JsonPropertyName attributes. It matches keys to property names ignoring case, so
            /// transID, payInfo and paystatus still land in TransID, PayInfo and PayStatus.
            /// </summary>
            public class TransactionDetails
            {
                [System.Text.Json.Serialization.JsonPropertyName("balance")]
                public long Balance { get; set; }

                [System.Text.Json.Serialization.JsonPropertyName("error")]
                public int Error { get; set; }
				
                [System.Text.Json.Serialization.JsonPropertyName("transID")]
                public string TransID { get; set; }
				
                [System.Text.Json.Serialization.JsonPropertyName("message")]
                public string Message { get; set; }
				
                [System.Text.Json.Serialization.JsonPropertyName("payInfo")]
                public string PayInfo { get; set; }
				
                [System.Text.Json.Serialization.JsonPropertyName("paystatus")]
                public string PayStatus { get; set; }

                [System.Text.Json.Serialization.JsonPropertyName("value")]
                public string Value { get; set; }
            }
        }
    }
}
