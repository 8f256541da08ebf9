namespace DirectPCI
{
    /// <summary>Intrusion detection processor functions.</summary>
    public class IDLP
    {
        /// <summary>Various intrusion/IDLP-related event name strings.</summary>
        [Comment("Defined in dpci_core_hw.h")]
        public static readonly string[] idlevents = new string[]
	    {	"no event",
		"intrusion line#0 c/c",
		"intrusion line#1 c/c",
		"intrusion line#2 c/c",
		"intrusion line#3 c/c",
		"system-reset 1->0",
		"system-reset 0->1",
		"watchdog reset host",
		"intrusion detection processor reset",
		"intrusion line#0 o/c",
		"intrusion line#1 o/c",
		"intrusion line#2 o/c",
		"intrusion line#3 o/c",
		"intrusion line#4 o/c",
		"intrusion line#5 o/c",
		"intrusion line#4 c/c",
		"intrusion line#5 c/c",
		"current date & time",
		"new date & time",
		"internal reset due to WDT",
		"unknown event #20",
		"Diagnostic port enabled",
		"Battery 1 too low",
		"Battery 1 correct",
		"Battery 2 too low",
		"Battery 2 correct",
		"Battery 3 too low",
		"Battery 3 correct",
		"IDLP reset - no EEPROM"
	    };

        /// <summary>Defined in dpci_core_hw.h: IDLP sleep times.</summary>
        public const int SLEEP_1SEC = 49;
        /// <summary>
        /// Sleep codes are consecutive, 49 through 52. dpci_id_setsleeptime returns the previous
        /// code, so that value can be passed back later to restore it.
        /// </summary>
        public const int SLEEP_500MSEC = 50;
        public const int SLEEP_250MSEC = 51;
        public const int SLEEP_125MSEC = 52;

        /// <summary>Bit masks corresponding to intrusion events and indexed by intrusion line.</summary>
        public const int INTRUSION0 = 0x01;
        /// <summary>
        /// INTRUSIONn equals 1 &lt;&lt; n. Check a dpci_id_intrusionstatus result for -1 before
        /// masking, because -1 has every bit set: -1 &amp; INTRUSION3 gives 8 and would read as an
        /// intrusion.
        /// </summary>
        public const int INTRUSION1 = 0x02;
        public const int INTRUSION2 = 0x04;
        public const int INTRUSION3 = 0x08;
        public const int INTRUSION4 = 0x10;
        public const int INTRUSION5 = 0x20;

        /// <summary>Defined in dpci_core_hw.h: IDLP event codes</summary>
        public const int EVENT_NONE = 0;	      /* No new event (valid with something like idl_status)       */
	    /// <summary>
	    /// Codes index idlevents directly, e.g. idlevents[EVENT_WDRESET] (7) is "watchdog reset
	    /// host". Codes 1-4 and 9-16 (the intrusion lines) have no named constant here.
	    /// </summary>
	    public const int EVENT_SYSRESET_10 = 5;	  /* System reset line (configurable polarity)                */
	    public const int EVENT_SYSRESET_01 = 6;	  /* System reset line low -> high */
	    public const int EVENT_WDRESET = 7;	    
	    /// <summary>
	    /// Two names share the value 8, so both cannot be case labels in one switch; the same holds
	    /// for the pair at 19.
	    /// </summary>
	    public const int EVENT_INTERNALRESET_POWERUP = 8;
	    public const int EVENT_PROCRESET = 8;
	    public const int EVENT_OLDTIME = 17;	  /* about to update host clock */
	    public const int EVENT_NEWTIME = 18;	  /* new -- current time and date */
	    public const int EVENT_INTERNALRESET_WDT = 19;	  /* IDLP's internal watchdog timer                   */
	    public const int EVENT_INTERNALRESET = 19;
	    /// <summary>
	    /// Code 20 appears in idlevents as "unknown event #20".
	    /// </summary>
	    public const int EVENT_INTERNALRESET_MCLR = 20;	  /* just like true reset                             */
	    
	    public const int EVENT_DIAGENABLED = 21;
	    public const int EVENT_BATT1TOOLOW = 22;
	    public const int EVENT_BATT1CORRECT = 23;
	    public const int EVENT_BATT2TOOLOW = 24;
	    public const int EVENT_BATT2CORRECT = 25;
	    public const int EVENT_BATT3TOOLOW = 26;
	    public const int EVENT_BATT3CORRECT = 27;
	    public const int EVENT_IDLPRESETNOEE = 28;	  /* newer than 4.1 */
	    /// <summary>
	    /// idlevents ends at index 28, so codes 33 and 34 are out of its range. Bounds-check before
	    /// indexing, or use dpci_id_event_name.
	    /// </summary>
	    public const int EVENT_INTERNALRESET_BOR = 33;

        /* IDLP firmware checksum error */
	    public const int EVENT_FIRMWARE_CHECKSUM_ERROR = 34;

	    /// <summary>
	    /// Inclusive upper bound equal to the highest code, 34; a table covering every code needs
	    /// 35 entries.
	    /// </summary>
	    public const int EVENT_MAX_ID_EVENT = 34;

        /// <summary>IDLP firmware version and configuration information.</summary>
        public const int VERSION_CONF2_ISDEBUG = 0x01;      /* ident string includes "-DEBUG" */
        /// <summary>
        /// Test these flags against VERSION_CONF2(dpci_id_fwversion_full()). For example, verfull
        /// 0x88010205 gives major 5, build 2, CONF1 1 and CONF2 0x88, which is INTR67 plus the 0x08
        /// bit.
        /// </summary>
        public const int VERSION_CONF2_NOTAUTOBUILD = 0x02;      /* ident string includes "-NOTAUTOBUILD" */
        public const int VERSION_CONF2_DIAGMODE = 0x04;      /* ident string includes "-DIAGMODE" */
        public const int VERSION_CONF2_1LIBATT = 0x08;       /* not applicable to C5xx/B6xx/F5xx */
        /// <summary>
        /// Same bit as VERSION_CONF2_1LIBATT. Which meaning applies depends on the board family
        /// named in the two comments.
        /// </summary>
        public const int VERSION_CONF2_NOEVTEEPROM = 0x08;   /* C5xx/B6xx/F5xx only: IDLP has no internal EEPROM */
        public const int VERSION_CONF2_8MHZ = 0x10;          /* ident string includes "-8MHZ" */   
        public const int VERSION_CONF2_INSTRUMENTED = 0x20;	 /* ident string includes "-INSTRUMENTED" */
        public const int VERSION_CONF2_NOSYSOW = 0x40;       /* auto-reset on SYSRESET (0->1) is always enabled. */
        public const int VERSION_CONF2_INTR67 = 0x80;        /* intr6 (temphigh) & intr7 (templow) are active: E105 / S425 */

        /// <summary>Query intrusion detection processor (IDLP) firmware version.</summary>
        /// <returns>A positive integer value representing IDLP firmware major version on success; -1 is returned to indicate an error.</returns>
        public static int dpci_id_fwversion() { return Module1.dpci_id_fwversion(); }

        /// <summary>Query intrusion detection processor (IDLP) firmware version and configuration information.</summary>
        /// <returns>Positive IDLP firmware version integer on success; -1 is returned to indicate an error.</returns>
        public static int dpci_id_fwversion_full() { return Module1.dpci_id_fwversion_full(); }

        /// <summary>Query intrusion detection processor (IDLP) intrusion status.</summary>  
        /// <returns>A bit mask of intrusions (IDLP.INTRUSIONn) on success; -1 is returned to indicate an error.</returns>
        public static int dpci_id_intrusionstatus() { return Module1.dpci_id_intrusionstatus(); }

        /// <summary>Configure intrusion detection processor (IDLP) sleep time.</summary>
        /// <param name="sleepcode">One of IDLP.SLEEP_1SEC, IDLP.SLEEP_500MSEC, IDLP.SLEEP_250MSEC, or IDLP.SLEEP_125MSEC.</param>
        /// <returns>If the given sleep code is invalid or other error condition occurs, -1 is returned; positive value is returned to indicate the original/old sleep code.  </returns>
        public static int dpci_id_setsleeptime(int sleepcode) { return Module1.dpci_id_setsleeptime(sleepcode); }

        /// <summary>Returns the number of intrusion and IDLP events for this board type.</summary>
        /// <returns>Number of different event codes.</returns>
        public static int dpci_id_numevents() { return Module1.dpci_id_numevents(); }

        /// <summary>Get an event type string associated with an intrusion detection processor event code.</summary>
        /// <param name="eventCode">Event code.</param>
        /// <returns>Meaningful description of the event code (such as "battery 2 too low"); NULL if event code not found.</returns>
        public static unsafe string dpci_id_event_name(int eventCode) { return helper.toCLRString(Module1.dpci_id_event_name(eventCode)); }

        /// <summary>Read IDLP microprocessor code checksum.</summary>
        /// <returns>The checksum (16-bit word) stored in the firmware checksum location if success; -1 is returned to indicate an error.</returns>
        public static int dpci_id_readchecksum() { return Module1.dpci_id_readchecksum(); }

        /// <summary>Get major version from an intrusion detection processor /idlp's version code.</summary>
        /// <param name="verfull">Intrusion detection processor version code acquired from calling dpci_id_fwversion_full.</param>
        public static int VERSION_MAJOR(int verfull) { return verfull & 0xFF; }
        /// <summary>Get build version from an intrusion detection processor /idlp's version code.</summary>
        /// <param name="verfull">Intrusion detection processor version code acquired from calling dpci_id_fwversion_full.</param>
        public static int VERSION_BUILD(int verfull) { return (verfull>>8 ) & 0xFF; }
        /// <summary>Get version configuration part -- the first such part -- from an intrusion detection processor /idlp's version code.</summary>
        /// <param name="verfull">Intrusion detection processor version code acquired from calling dpci_id_fwversion_full.</param>
        public static int VERSION_CONF1(int verfull) { return (verfull>>16) & 0xFF; }
        /// <summary>Get version configuration part -- the second such part -- from an intrusion detection processor /idlp's version code.</summary>
        /// <param name="verfull">Intrusion detection processor version code acquired from calling dpci_id_fwversion_full.</param>
        public static int VERSION_CONF2(int verfull) { return (verfull>>24) & 0xFF; }
    }
}
