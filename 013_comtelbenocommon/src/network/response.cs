/*
 * Models a JSON server response envelope read with Json.NET. After deserialization, a hook passes
 * control to DeserializeBody, which subclasses override to parse the raw BodyJson string into
 * their own fields. A failure there is logged and the envelope is kept. resultStatus reduces the
 * status text to ok or error, and copyResponse carries envelope metadata from one response to
 * another.
 */
using Newtonsoft.Json;
using System;
using com.telbeno.common.log;
using System.Runtime.Serialization;

namespace com.telbeno.common.network
{
    public class Response
    {
        /// <summary>
        /// Per-instance logger, also used by subclasses.
        /// </summary>
        protected readonly ILog logger = LoggerFactory.getLogger(typeof(Response));

        /// <summary>
        /// Kept as a raw JSON string for subclasses to parse in DeserializeBody.
        /// </summary>
        [JsonProperty("body")]
        public string BodyJson { get; set; }

        [JsonProperty("code")]
        public string Code { get; set; }

        [JsonProperty("command")]
        public string Command { get; set; }

        [JsonProperty("current_time")]
        public DateTime CurrentTime { get; set; }

        [JsonProperty("error")]
        public int Error { get; set; }

        [JsonProperty("error_description")]
        public string ErrorDescription { get; set; }

        [JsonProperty("message")]
        public string Message { get; set; }
        
        [JsonProperty("ok")]
        public bool Ok { get; set; }

        [JsonProperty("status")]
        public string Status { get; set; }

        [JsonProperty("statusCode")]
        public int StatusCode { get; set; }

        [JsonProperty("version")]
        public string Version { get; set; }

        [System.Text.Json.Serialization.JsonIgnore]
        public Status resultStatus
        {
            // A missing or empty status counts as ok, and the comparison ignores case: "OK" gives
            // ok, while "failed" gives error.
            get
            {
                if (string.IsNullOrEmpty(Status) || (Status.ToLower() == "ok"))
                {
                    return com.telbeno.common.network.Status.ok;
                }
                else
                {
                    return com.telbeno.common.network.Status.error;
                }
            }
        }

        /// <summary>
        /// Json.NET calls this once the object is populated; it only forwards to the virtual step
        /// so that subclasses can override it.
        /// </summary>
        [OnDeserialized]
        private void OnDeserialized(StreamingContext context)
        {
            OnDeserializedInternal(context);
        }

        protected virtual void OnDeserializedInternal(StreamingContext context)
        {
            // Null, empty or whitespace-only bodies are skipped, so DeserializeBody only sees text
            // to parse.
            if (!string.IsNullOrWhiteSpace(BodyJson))
            {
                try
                {
                    DeserializeBody();
                }
                catch (Exception e)
                {
                    // The exception is swallowed, so a bad body does not fail deserialization of
                    // the whole response.
                    logger.EXCEPTION(LogCategory.BANK, e, "FAILED DESERIALIZING BODY: ", BodyJson);
                }
            }
        }

        protected virtual void DeserializeBody()
        {
        }

        /// <summary>
        /// Copies only the descriptive fields; BodyJson, Code, Error, Ok and StatusCode keep their
        /// own values.
        /// </summary>
        public void copyResponse(Response resp)
        {
            this.Status = resp.Status;
            this.CurrentTime = resp.CurrentTime;
            this.Command = resp.Command;
            this.Version = resp.Version;
            this.Message = resp.Message;
            this.ErrorDescription = resp.ErrorDescription;
        }
    }
}
