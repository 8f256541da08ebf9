/*
 * Holds a terminal's serial number, enabled flag, disable code and disable reason.
 */
namespace com.telbeno.cabinet.network {
	public class TerminalDisableAnswer {

		public string serial_number { get; set; }
		public int enabled { get; set; }
		public string disable_code { get; set; }
		public string disable_reason { get; set; }
		
	}
}
