/*
 * Holds constant tables for the PUC interface: value-type codes, access levels, packed storage and
 * access-control bit fields, and parameter numbers. It also holds static wrappers that forward to
 * Module1. Managed strings going in are copied to null-terminated ANSI text in unmanaged memory by
 * Marshal.StringToHGlobalAnsi. Native char pointers coming back become managed strings through
 * helper.toCLRString.
 */
namespace DirectPCI
{
    using System;
    using System.Runtime.InteropServices;

    public class PUC
    {
        public delegate void AsyncDelegate();
        internal AsyncDelegate async;
        internal unsafe void* delegatePointer;

        /* PUC_INPUT_PARAM_NO */
        public const int BOOL = 0;
        /// <summary>
        /// The value-type codes continue from BOOL at 0, each one higher, up to PASSWORD at 7.
        /// </summary>
        public const int BITMASK= 1;
        public const int INT = 2;
        public const int STRING = 3;
        public const int BYTEARRAY = 4;
        public const int DATETIME = 5;
        public const int EVENT = 6;
        public const int PASSWORD = 7;

        /* PUC_ACSLEVEL. */
        public const int AUTH_DEFAULT = 0;
        /// <summary>
        /// The access levels are sequence numbers from AUTH_DEFAULT at 0 to AUTH_NONE at 4, not bit
        /// flags like the SACL_ACCESS values.
        /// </summary>
        public const int AUTH_GAME = 1;
        public const int AUTH_ADMIN = 2;
        public const int AUTH_FACTORY = 3;
        public const int AUTH_NONE = 4;

        /* PUC_STORAGE_ACFLAGS_BM */
        public const int SACL_STORAGE_MASK = 0xc0;
        /// <summary>
        /// A flags byte packs the storage class into bits 6-7, so it is tested after masking, e.g.
        /// (flags &amp; SACL_STORAGE_MASK) == SACL_STORAGE_EEPROM.
        /// </summary>
        public const int SACL_STORAGE_RAM = 0x00;
        public const int SACL_STORAGE_EEPROM = 0x40;
        public const int SACL_STORAGE_FLASH = 0x80;
        public const int SACL_STORAGE_CONFIG = 0xc0;

        public const int SACL_WRITE_ACS_MASK = 0x07;
        public const int SACL_WRITE_ACS_SHIFT = 0x00;

        /// <summary>
        /// Read access sits in bits 3-5 and write access in bits 0-2. For example, flags 0x7A gives
        /// storage 0x40 (EEPROM), read (0x7A &amp; 0x38) &gt;&gt; 3 = 7 and write 0x7A &amp; 0x07 =
        /// 2 (owner).
        /// </summary>
        public const int SACL_READ_ACS_MASK = 0x38;
        public const int SACL_READ_ACS_SHIFT = 0x03;
        
        /// <summary>
        /// The access values are single-bit flags, so they combine within a three-bit field.
        /// </summary>
        public const int SACL_ACCESS_NONE = 0x00;
        public const int SACL_ACCESS_GAME = 0x01;
        public const int SACL_ACCESS_OWNER = 0x02;
        public const int SACL_ACCESS_FACTORY = 0x04;
        /// <summary>
        /// ALL is 0x01|0x02|0x04 = 0x07, which fills a whole field.
        /// </summary>
        public const int SACL_ACCESS_ALL = (SACL_ACCESS_GAME|SACL_ACCESS_OWNER|SACL_ACCESS_FACTORY);

        /// <summary>
        /// The parameter numbers run consecutively from 0 to 40.
        /// </summary>
        public const int PARAM_UNUSED0     = 0;
        public const int PARAM_FWVERSION   = 1;
        public const int PARAM_BUILDTIME   = 2;
        public const int PARAM_PROTOVERSION= 3;
        public const int PARAM_UNIQUEID    = 4;
        public const int PARAM_INTERNAL_12V_MV = 5;
        public const int PARAM_DATETM      = 6;
        public const int PARAM_UPTIMET     = 7;
        public const int PARAM_UPTIMEC     = 8;
        public const int PARAM_LOGID       = 9;
        public const int PARAM_LOGCNT      = 10;
        public const int PARAM_EVNB        = 11;
        public const int PARAM_EVDAT       = 12;
        public const int PARAM_LAEVDAT     = 13;
        public const int PARAM_LASTERR     = 14;
        public const int PARAM_PWRCYC      = 15;
        public const int PARAM_AVRRST      = 16;
        public const int PARAM_CLRLOG      = 17;
        public const int PARAM_WHOAMI      = 18;
        public const int PARAM_CHGPSWD     = 19;
        public const int PARAM_PWDON       = 20;
        public const int PARAM_LED         = 21;
        public const int PARAM_EPADDR      = 22;
        public const int PARAM_EPDLEN      = 23;
        public const int PARAM_EPDATA      = 24;
        public const int PARAM_PRTC        = 25;
        public const int PARAM_SYNCST      = 26;
        public const int PARAM_SYNCTM      = 27;
        public const int PARAM_DEEPSBY     = 28;
        public const int PARAM_AUTOSTART   = 29;
        public const int PARAM_AUDIOEN     = 30;
        public const int PARAM_RTCTEMP     = 31;
        public const int PARAM_IO_ENABLE   = 32;
        public const int PARAM_SRAM_ENABLE = 33;
        public const int PARAM_APP_CRC     = 34;
        public const int PARAM_BLD_CRC     = 35;
        public const int PARAM_BLD_VER     = 36;
        public const int PARAM_SLAVE_ADDR  = 37;
        public const int PARAM_MAX_ADDR    = 38;
        public const int PARAM_ADDR_LEN    = 39;
        public const int PARAM_PAGESIZE    = 40;

        public static int dpci_puc_supported() { return Module1.dpci_puc_supported(); }
    	/// <summary>
    	/// The device path is copied into unmanaged ANSI memory and passed as sbyte*. A null
    	/// dev_path becomes a null pointer.
    	/// </summary>
    	public static unsafe int dpci_puc_connect([In] string dev_path) { return Module1.dpci_puc_connect((sbyte*)Marshal.StringToHGlobalAnsi(dev_path).ToPointer()); }
        public static void dpci_puc_disconnect() { Module1.dpci_puc_disconnect(); }
    	/// <summary>
    	/// The password is copied the same way as the device path in dpci_puc_connect, and level is
    	/// forwarded as given.
    	/// </summary>
    	public static unsafe int dpci_puc_login(AsyncDelegate async, [In] int level, [In] string password) { IntPtr strptr = Marshal.StringToHGlobalAnsi(password); return Module1.dpci_puc_login(0, level, (sbyte*)strptr.ToPointer()); }
    	public static unsafe int dpci_puc_logout(AsyncDelegate async) { return Module1.dpci_puc_logout(0); }
    	public static int dpci_puc_change_admin_password(AsyncDelegate async, [In] string new_password) { return 0; }
    	/// <summary>
    	/// bufp is handed to Module1 unchanged, and only the returned pointer is converted.
    	/// </summary>
    	public static unsafe string dpci_puc_error_message(int error, sbyte** bufp) { return helper.toCLRString(Module1.dpci_puc_error_message(error, bufp)); }
    	/// <summary>
    	/// The set_parameter wrappers differ only in value width (byte, ushort or uint), each
    	/// forwarded with param_no.
    	/// </summary>
    	public static unsafe int dpci_puc_set_parameter_8bit(AsyncDelegate async, [In] int param_no, [In] byte value) { return Module1.dpci_puc_set_parameter_8bit(0, param_no, value); }
    	public static unsafe int dpci_puc_set_parameter_16bit(AsyncDelegate async, [In] int param_no, [In] ushort value) { return Module1.dpci_puc_set_parameter_16bit(0, param_no, value); }
    	public static unsafe int dpci_puc_set_parameter_32bit(AsyncDelegate async, [In] int param_no, [In] uint value) { return Module1.dpci_puc_set_parameter_32bit(0, param_no, value); }
    	public static unsafe string dpci_puc_event_name([In] int event_code) { return helper.toCLRString(Module1.dpci_puc_event_name(event_code)); }
    	public static unsafe int dpci_puc_set_datetime_ts(AsyncDelegate async, [In] uint ts) { return Module1.dpci_puc_set_datetime_ts(0, ts); }
    	public static unsafe string dpci_puc_ts_to_string([In] uint pucts) { return helper.toCLRString(Module1.dpci_puc_ts_to_string(pucts)); }
    	public static int dpci_puc_e2_size() { return Module1.dpci_puc_e2_size(); }
    	public static unsafe int dpci_puc_e2_write8(AsyncDelegate async, [In] int offs, [In] byte @byte) { return Module1.dpci_puc_e2_write8(0, offs, @byte); }
    }
}
