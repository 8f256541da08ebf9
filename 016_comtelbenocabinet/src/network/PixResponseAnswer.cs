/*
 * Reads a Pix reply whose DeserializeBody override parses BodyJson into BodyData, a list of
 * PixAnswerItem entries under the answer key. Each item carries an error code, transaction id,
 * display lines, logo, pay and QR links, timeout and interval, pay status, message, balance, title
 * and subtitle.
 */
using System.Collections.Generic;
using Newtonsoft.Json;
using com.telbeno.common.network;

namespace com.telbeno.cabinet.network {
    public sealed class PixResponseAnswer : Response
    {
        public BodyData Body { get; set; }

        protected override void DeserializeBody()
        {
            Body = JsonConvert.DeserializeObject<BodyData>(BodyJson);
        }

        public sealed class PixAnswerItem
        {
            [JsonProperty("error")]
            public int Error { get; set; }

            [JsonProperty("transID")]
            public string TransId { get; set; }

            /// <summary>
            /// Display lines keyed by their JSON key strings; the dictionary stays null when
            /// msg_line is absent.
            /// </summary>
            [JsonProperty("msg_line")]
            public Dictionary<string, string> MsgLine { get; set; }

            [JsonProperty("logoLink")]
            public string LogoLink { get; set; }

            [JsonProperty("payLink")]
            public string PayLink { get; set; }

            [JsonProperty("qrcodelink")]
            public string QrCodeLink { get; set; }

            [JsonProperty("timeout")]
            public int Timeout { get; set; }

            [JsonProperty("interval")]
            public int Interval { get; set; }

            [JsonProperty("paystatus")]
            public string PayStatus { get; set; }

            [JsonProperty("message")]
            public string Message { get; set; }

            [JsonProperty("balance")]
            public int Balance { get; set; }

            [JsonProperty("title")]
            public string Title { get; set; }

            [JsonProperty("subtitle")]
            public string Subtitle { get; set; }
        }

        public class BodyData : Response
        {
            /// <summary>
            /// Null when the body has no answer key; an empty JSON array gives an empty list.
            /// </summary>
            [JsonProperty("answer")]
            public List<PixAnswerItem> Answer { get; set; }
        }
    }
}
