/*
 * Reads the install reply, binding terminalID, gabineteID, the qrcode_link URL and a numeric
 * pixStatus to properties.
 */
using Newtonsoft.Json;
using com.telbeno.common.network;

namespace com.telbeno.cabinet.network
{
	public class PixInstallAnswer : Response
	{
		[JsonProperty("terminalID")]
		public string TerminalID { get; set; }

		[JsonProperty("gabineteID")]
		public string GabineteID { get; set; }

		[JsonProperty("qrcode_link")]
		public string QRCodeUrl { get; set; }

		[JsonProperty("pixStatus")]
		public int PixStatus { get; set; }
	}
}
