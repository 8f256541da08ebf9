/*
 * Forwards enabling, enabled-state and charged-state queries straight to Module1 and returns their
 * integer results unchanged.
 */
namespace DirectPCI
{
    public class E130BPS
	{
	    public static int dpci_e130_bps_enable(int enable) { return Module1.dpci_e130_bps_enable(enable); }
	    public static int dpci_e130_bps_is_enabled() { return Module1.dpci_e130_bps_is_enabled(); }
	    public static int dpci_e130_bps_is_charged() { return Module1.dpci_e130_bps_is_charged(); }
	}
}
