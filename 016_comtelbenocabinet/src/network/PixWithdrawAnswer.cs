/*
 * Reads a withdraw reply by parsing BodyJson in DeserializeBody into BodyData, a list of
 * AnswerItem entries. Each entry holds an error code, logo link, title, subtitle, three message
 * lines and buttons with titles and QR links.
 */
using System.Collections.Generic;
using Newtonsoft.Json;
using com.telbeno.common.network;

namespace com.telbeno.cabinet.network
{
    public sealed class PixWithdrawAnswer : Response
    {
        /// <summary>
        /// Only DeserializeBody assigns Body; other code can read it but not set it.
        /// </summary>
        public BodyData Body { get; private set; }

        protected override void DeserializeBody()
        {
            Body = JsonConvert.DeserializeObject<BodyData>(BodyJson);
        }
        
        public sealed class BodyData : Response
        {
            [JsonProperty("answer")]
            public List<AnswerItem> Answer { get; set; }
        }

        public sealed class AnswerItem
        {
            [JsonProperty("error")]
            public int Error { get; set; }

            [JsonProperty("logoLink")]
            public string LogoLink { get; set; }

            [JsonProperty("title")]
            public string Title { get; set; }

            [JsonProperty("subtitle")]
            public string Subtitle { get; set; }

            [JsonProperty("msg_line")]
            public MsgLine MsgLine { get; set; }

            [JsonProperty("bntname")]
            public List<ButtonItem> BtnName { get; set; }
        }

        public class MsgLine
        {
            [JsonProperty("1")]
            public string Line1 { get; set; }

            [JsonProperty("2")]
            public string Line2 { get; set; }

            [JsonProperty("3")]
            public string Line3 { get; set; }

            /// <summary>
            /// Joins the three lines with newlines, and a null line becomes empty, so Line1 "A",
            /// Line2 null and Line3 "C" give "A\n\nC".
            /// </summary>
            public string Message => Line1 + "\n" + Line2 + "\n" + Line3;
        }

        public class ButtonItem
        {
            [JsonProperty("title")]
            public string Title { get; set; }

            [JsonProperty("qrcodelink")]
            public string QrCodeLink { get; set; }
        }
    }
}
