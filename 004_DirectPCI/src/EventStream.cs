using System;
using System.Runtime.InteropServices;

namespace DirectPCI
{
    /// <summary>Asynchronous event detection functions.</summary>
    public class EventStream
    {
        /// <summary>Defined in dpci_core_types.h: event type bit masks.</summary>
        [Comment("Defined in dpci_core_types.h")]
        public const int EV_NONE_ANY = 0;
        /// <summary>
        /// Event types are single bits. dpci_ev_set_debounce should get one bit per call, e.g.
        /// EV_DIG_IP (1) and not EV_DIG_IP | EV_PFD (5); the driver does not check this.
        /// EV_NONE_ANY sets no bit.
        /// </summary>
        public const int EV_DIG_IP = 1;
        public const int EV_IDLP = 2;
        public const int EV_PFD = 4;
        public const int EV_TS = 8;

        /// <summary>Callback for asynchronous event delivery.</summary>
        /// <param name="evp">Event structure describing the delivered event.</param>
        /// <param name="data">Additional data passed to the callback.</param>
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        public delegate void dpci_ev_callback([In, Out] ref dpci_event_struct evp, [In, Out] ref IntPtr data);

        /// <summary>Change asynchornous event detection debounce time: dpci_ev_set_debounce.</summary>
        /// <param name="mask">Relevant event mask (only one bit should be set at a time, this is not verified in the current version of the driver).</param>
        /// <param name="ms">Debounce time in milliseconds.</param> 
        /// <return>On success, 0. On error -1 is returned.</return>
        public static int dpci_ev_set_debounce(uint mask, uint ms) { return Module1.dpci_ev_set_debounce(mask, (int)ms); }
    }
}
