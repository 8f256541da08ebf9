/*
 * Declares the native core library's entry points as static extern methods, together with a pair
 * of unmanaged buffer helpers and one managed wrapper. Every import uses the Cdecl convention and
 * raw pointer types, so no marshalling is declared: callers need an unsafe context and must build
 * and read native memory themselves. Buffers for the read and write calls can come from le and
 * must go back through lf. The only managed logic is the dpci_ts_check_state wrapper, which calls
 * a private fixed-argument import and copies its two results into an object array.
 */
using System;
using System.Runtime.InteropServices;

namespace DirectPCI
{
    /// <summary>Imports of the DirectPCI core library (dpci_core_api.h) and the buffer helpers the wrappers use.</summary>
    internal static unsafe class Module1
    {
        /// <summary>
        /// DllImport resolves this base name to the platform's file name for the library, such as a
        /// .dll on Windows or a lib-prefixed .so on Linux.
        /// </summary>
        const string LIB_NAME = "dpci_core";

        /// <summary>Allocates an unmanaged buffer of size bytes.</summary>
        public static void* le(uint size) { return Marshal.AllocHGlobal((int)size).ToPointer(); }

        /// <summary>Frees a buffer allocated by le.</summary>
        public static void lf(void* ptr) { Marshal.FreeHGlobal((IntPtr)ptr); }

        /// <summary>Calls the native variadic function with one int* per sensor bit of sensor_mask and puts each sensor's state into variableArgs in turn.</summary>
        public static int dpci_ts_check_state(uint sensor_mask, object[] variableArgs)
        {
            // Both outputs start at 0, so a slot the native call never writes is copied out as 0.
            int s0 = 0, s1 = 0;
            int ret = dpci_ts_check_state(sensor_mask, &s0, &s1);
            int[] states = { s0, s1 };
            // At most two values are copied, and no more than variableArgs holds. A null array
            // skips the copy, and an array of length 1 receives only the first state. The values
            // are boxed ints, and the native return code passes through unchanged.
            for (int i = 0; variableArgs != null && i < variableArgs.Length && i < states.Length; i++)
                variableArgs[i] = states[i];
            return ret;
        }

        /// <summary>
        /// This import is private and differs from the public wrapper only in its pointer
        /// parameters, so overload resolution sends outside callers through the wrapper. Cdecl has
        /// the caller clean up the arguments, as a native variadic function requires.
        /// </summary>
        [DllImport(LIB_NAME, CallingConvention = CallingConvention.Cdecl)] static extern int dpci_ts_check_state(uint sensor_mask, int* state0, int* state1);

        /// <summary>
        /// Version, open and OS error imports. The functions that return sbyte* hand back a raw
        /// pointer into native memory; nothing here copies or frees it.
        /// </summary>
        [DllImport(LIB_NAME, CallingConvention = CallingConvention.Cdecl)] public static extern int dpci_api_version();
        [DllImport(LIB_NAME, CallingConvention = CallingConvention.Cdecl)] public static extern sbyte* dpci_api_version_string();
        [DllImport(LIB_NAME, CallingConvention = CallingConvention.Cdecl)] public static extern int dpci_drv_version();
        [DllImport(LIB_NAME, CallingConvention = CallingConvention.Cdecl)] public static extern sbyte* dpci_drv_version_string();
        [DllImport(LIB_NAME, CallingConvention = CallingConvention.Cdecl)] public static extern int dpci_core_open();
        [DllImport(LIB_NAME, CallingConvention = CallingConvention.Cdecl)] public static extern int dpci_last_os_error_code();
        [DllImport(LIB_NAME, CallingConvention = CallingConvention.Cdecl)] public static extern sbyte* dpci_last_os_error_string();
        [DllImport(LIB_NAME, CallingConvention = CallingConvention.Cdecl)] public static extern sbyte* dpci_os_error_string(int code);

        /// <summary>
        /// Battery imports. Battery numbers and millivolt levels are plain ints and are not
        /// range-checked on the managed side.
        /// </summary>
        [DllImport(LIB_NAME, CallingConvention = CallingConvention.Cdecl)] public static extern int dpci_bat_num_batteries();
        [DllImport(LIB_NAME, CallingConvention = CallingConvention.Cdecl)] public static extern int dpci_bat_read();
        [DllImport(LIB_NAME, CallingConvention = CallingConvention.Cdecl)] public static extern int dpci_bat_get_status_mask();
        [DllImport(LIB_NAME, CallingConvention = CallingConvention.Cdecl)] public static extern int dpci_bat_get_level(int bat_no);
        [DllImport(LIB_NAME, CallingConvention = CallingConvention.Cdecl)] public static extern int dpci_bat_get_status(int bat_no);
        [DllImport(LIB_NAME, CallingConvention = CallingConvention.Cdecl)] public static extern int dpci_bat_set_check_period(int code);
        [DllImport(LIB_NAME, CallingConvention = CallingConvention.Cdecl)] public static extern int dpci_bat_set_error_level(int bat_no, int millivolts);
        [DllImport(LIB_NAME, CallingConvention = CallingConvention.Cdecl)] public static extern int dpci_bat_get_errorlevel(int bat_no);

        /// <summary>
        /// Board identification imports. The four IDs are 16-bit ushorts, so each must fit in 0 to
        /// 65535.
        /// </summary>
        [DllImport(LIB_NAME, CallingConvention = CallingConvention.Cdecl)] public static extern int dpci_board_find_code_by_ids(ushort dpci_vid, ushort dpci_did, ushort rb_vid, ushort rb_did);
        [DllImport(LIB_NAME, CallingConvention = CallingConvention.Cdecl)] public static extern int dpci_board_get_host_board_code();
        [DllImport(LIB_NAME, CallingConvention = CallingConvention.Cdecl)] public static extern sbyte* dpci_board_get_name_from_code(int board_code);
        [DllImport(LIB_NAME, CallingConvention = CallingConvention.Cdecl)] public static extern sbyte* dpci_board_get_tag_from_code(int board_code);
        [DllImport(LIB_NAME, CallingConvention = CallingConvention.Cdecl)] public static extern sbyte* dpci_board_get_host_board_name();
        [DllImport(LIB_NAME, CallingConvention = CallingConvention.Cdecl)] public static extern sbyte* dpci_board_get_host_board_tag();

        /// <summary>
        /// The enable argument and the state results are plain ints, with no bool marshalling.
        /// </summary>
        [DllImport(LIB_NAME, CallingConvention = CallingConvention.Cdecl)] public static extern int dpci_e130_bps_enable(int enable);
        [DllImport(LIB_NAME, CallingConvention = CallingConvention.Cdecl)] public static extern int dpci_e130_bps_is_enabled();
        [DllImport(LIB_NAME, CallingConvention = CallingConvention.Cdecl)] public static extern int dpci_e130_bps_is_charged();

        /// <summary>
        /// The offset is unsigned and the value is one byte. The offset is not checked against
        /// dpci_e2_size on the managed side.
        /// </summary>
        [DllImport(LIB_NAME, CallingConvention = CallingConvention.Cdecl)] public static extern int dpci_e2_size();
        [DllImport(LIB_NAME, CallingConvention = CallingConvention.Cdecl)] public static extern int dpci_e2_write8(uint offset, byte value);

        /// <summary>
        /// The mask is unsigned, and the debounce time is an int in milliseconds, as the parameter
        /// name says.
        /// </summary>
        [DllImport(LIB_NAME, CallingConvention = CallingConvention.Cdecl)] public static extern int dpci_ev_set_debounce(uint mask, int ms);
        [DllImport(LIB_NAME, CallingConvention = CallingConvention.Cdecl)] public static extern int dpci_gpio_write_op(int gpio_line, byte value);

        /// <summary>
        /// Watchdog imports. Only dpci_wd_enable takes an argument, an interval in seconds.
        /// </summary>
        [DllImport(LIB_NAME, CallingConvention = CallingConvention.Cdecl)] public static extern int dpci_wd_enable(int interval_seconds);
        [DllImport(LIB_NAME, CallingConvention = CallingConvention.Cdecl)] public static extern int dpci_wd_disable();
        [DllImport(LIB_NAME, CallingConvention = CallingConvention.Cdecl)] public static extern int dpci_wd_reset();

        /// <summary>
        /// I2C imports. Bus, slave and offset are passed as given, with no managed checks.
        /// </summary>
        [DllImport(LIB_NAME, CallingConvention = CallingConvention.Cdecl)] public static extern int dpci_i2c_numbuses();
        [DllImport(LIB_NAME, CallingConvention = CallingConvention.Cdecl)] public static extern sbyte* dpci_i2c_error_string(int code);
        [DllImport(LIB_NAME, CallingConvention = CallingConvention.Cdecl)] public static extern int dpci_i2c_last_error();
        [DllImport(LIB_NAME, CallingConvention = CallingConvention.Cdecl)] public static extern sbyte* dpci_i2c_last_error_string();
        [DllImport(LIB_NAME, CallingConvention = CallingConvention.Cdecl)] public static extern int dpci_i2c_write8(int bus, int slave, uint offset, byte value);

        /// <summary>
        /// The identity and event name imports return ints or raw string pointers unchanged.
        /// </summary>
        [DllImport(LIB_NAME, CallingConvention = CallingConvention.Cdecl)] public static extern int dpci_id_fwversion();
        [DllImport(LIB_NAME, CallingConvention = CallingConvention.Cdecl)] public static extern int dpci_id_fwversion_full();
        [DllImport(LIB_NAME, CallingConvention = CallingConvention.Cdecl)] public static extern int dpci_id_intrusionstatus();
        [DllImport(LIB_NAME, CallingConvention = CallingConvention.Cdecl)] public static extern int dpci_id_setsleeptime(int sleepcode);
        [DllImport(LIB_NAME, CallingConvention = CallingConvention.Cdecl)] public static extern int dpci_id_numevents();
        [DllImport(LIB_NAME, CallingConvention = CallingConvention.Cdecl)] public static extern sbyte* dpci_id_event_name(int eventCode);
        [DllImport(LIB_NAME, CallingConvention = CallingConvention.Cdecl)] public static extern int dpci_id_readchecksum();

        /// <summary>
        /// The read buffer goes over as a raw pointer with no managed length check. A buffer from
        /// le(data_length) fits this call and must be freed with lf.
        /// </summary>
        [DllImport(LIB_NAME, CallingConvention = CallingConvention.Cdecl)] public static extern int dpci_idprom_read(uint offset, byte* buffer, uint data_length);
        [DllImport(LIB_NAME, CallingConvention = CallingConvention.Cdecl)] public static extern int dpci_idprom_lock_page(uint page, int lock_type);
        [DllImport(LIB_NAME, CallingConvention = CallingConvention.Cdecl)] public static extern int dpci_idprom_page_status(uint page);
        [DllImport(LIB_NAME, CallingConvention = CallingConvention.Cdecl)] public static extern int dpci_idprom_read_mfid();
        /// <summary>
        /// The value is a 16-bit ushort. Page numbers and offsets are unsigned.
        /// </summary>
        [DllImport(LIB_NAME, CallingConvention = CallingConvention.Cdecl)] public static extern int dpci_idprom_write_mfid(ushort mfid);
        [DllImport(LIB_NAME, CallingConvention = CallingConvention.Cdecl)] public static extern int dpci_idprom_set_copyprotect();
        [DllImport(LIB_NAME, CallingConvention = CallingConvention.Cdecl)] public static extern int dpci_idprom_get_copyprotect();
        [DllImport(LIB_NAME, CallingConvention = CallingConvention.Cdecl)] public static extern int dpci_idprom_write8(uint offset, byte value);
        [DllImport(LIB_NAME, CallingConvention = CallingConvention.Cdecl)] public static extern int dpci_idprom_size();

        /// <summary>
        /// Digital I/O imports. Port values, masks and edge states are single bytes, so each covers
        /// 8 pins.
        /// </summary>
        [DllImport(LIB_NAME, CallingConvention = CallingConvention.Cdecl)] public static extern int dpci_io_numiports(int irqPorts);
        [DllImport(LIB_NAME, CallingConvention = CallingConvention.Cdecl)] public static extern int dpci_io_numoports();
        [DllImport(LIB_NAME, CallingConvention = CallingConvention.Cdecl)] public static extern int dpci_io_write_port(int port_no, byte value);
        [DllImport(LIB_NAME, CallingConvention = CallingConvention.Cdecl)] public static extern int dpci_io_change_port(int port_no, byte set, byte clear, byte toggle);
        /// <summary>
        /// These offsets are bytes, so only 0 to 255 can be addressed. The value width grows from 8
        /// to 16 to 32 bits across the three calls.
        /// </summary>
        [DllImport(LIB_NAME, CallingConvention = CallingConvention.Cdecl)] public static extern int dpci_io_write8(byte offset, byte value);
        [DllImport(LIB_NAME, CallingConvention = CallingConvention.Cdecl)] public static extern int dpci_io_write16(byte offset, ushort value);
        [DllImport(LIB_NAME, CallingConvention = CallingConvention.Cdecl)] public static extern int dpci_io_write32(byte offset, uint value);
        /// <summary>
        /// Timeouts are unsigned milliseconds, and masks and edge states are single bytes.
        /// </summary>
        [DllImport(LIB_NAME, CallingConvention = CallingConvention.Cdecl)] public static extern int dpci_io_wait_port(int port_no, byte int_mask, byte edge_state, uint timeout_ms);
        [DllImport(LIB_NAME, CallingConvention = CallingConvention.Cdecl)] public static extern int dpci_io_wait_int(byte byMask, byte byEdgeState, uint timeout_ms);
        [DllImport(LIB_NAME, CallingConvention = CallingConvention.Cdecl)] public static extern int dpci_io_wait_pfd(uint timeout_ms);
        [DllImport(LIB_NAME, CallingConvention = CallingConvention.Cdecl)] public static extern int dpci_dis_read();

        /// <summary>
        /// Board support, board ID and I/O watchdog imports. All return ints and take no arguments.
        /// </summary>
        [DllImport(LIB_NAME, CallingConvention = CallingConvention.Cdecl)] public static extern int dpci_io_board_supported();
        [DllImport(LIB_NAME, CallingConvention = CallingConvention.Cdecl)] public static extern int dpci_io_getboard_id();
        [DllImport(LIB_NAME, CallingConvention = CallingConvention.Cdecl)] public static extern int dpci_io_getboard_rev();
        [DllImport(LIB_NAME, CallingConvention = CallingConvention.Cdecl)] public static extern int dpci_iowd_enable();
        [DllImport(LIB_NAME, CallingConvention = CallingConvention.Cdecl)] public static extern int dpci_iowd_disable();
        [DllImport(LIB_NAME, CallingConvention = CallingConvention.Cdecl)] public static extern int dpci_iowd_pat();

        [DllImport(LIB_NAME, CallingConvention = CallingConvention.Cdecl)] public static extern int dpci_puc_supported();
        /// <summary>
        /// The device path and password are raw sbyte pointers, so the caller has to supply the
        /// native bytes itself. No string marshalling is declared.
        /// </summary>
        [DllImport(LIB_NAME, CallingConvention = CallingConvention.Cdecl)] public static extern int dpci_puc_connect(sbyte* dev_path);
        [DllImport(LIB_NAME, CallingConvention = CallingConvention.Cdecl)] public static extern void dpci_puc_disconnect();
        [DllImport(LIB_NAME, CallingConvention = CallingConvention.Cdecl)] public static extern int dpci_puc_login(int async, int level, sbyte* password);
        [DllImport(LIB_NAME, CallingConvention = CallingConvention.Cdecl)] public static extern int dpci_puc_logout(int async);
        /// <summary>
        /// This is the only import that takes a pointer to a pointer, so the caller must pass the
        /// address of an sbyte* variable.
        /// </summary>
        [DllImport(LIB_NAME, CallingConvention = CallingConvention.Cdecl)] public static extern sbyte* dpci_puc_error_message(int error, sbyte** bufp);
        /// <summary>
        /// The three setters differ only in the value's width: 8, 16 or 32 bits.
        /// </summary>
        [DllImport(LIB_NAME, CallingConvention = CallingConvention.Cdecl)] public static extern int dpci_puc_set_parameter_8bit(int async, int param_no, byte value);
        [DllImport(LIB_NAME, CallingConvention = CallingConvention.Cdecl)] public static extern int dpci_puc_set_parameter_16bit(int async, int param_no, ushort value);
        [DllImport(LIB_NAME, CallingConvention = CallingConvention.Cdecl)] public static extern int dpci_puc_set_parameter_32bit(int async, int param_no, uint value);
        [DllImport(LIB_NAME, CallingConvention = CallingConvention.Cdecl)] public static extern sbyte* dpci_puc_event_name(int event_code);
        /// <summary>
        /// The timestamp is an unsigned 32-bit value, and the same type is passed back to
        /// dpci_puc_ts_to_string.
        /// </summary>
        [DllImport(LIB_NAME, CallingConvention = CallingConvention.Cdecl)] public static extern int dpci_puc_set_datetime_ts(int async, uint ts);
        [DllImport(LIB_NAME, CallingConvention = CallingConvention.Cdecl)] public static extern sbyte* dpci_puc_ts_to_string(uint pucts);
        [DllImport(LIB_NAME, CallingConvention = CallingConvention.Cdecl)] public static extern int dpci_puc_e2_size();
        /// <summary>
        /// Unlike dpci_e2_write8, this offset is a signed int.
        /// </summary>
        [DllImport(LIB_NAME, CallingConvention = CallingConvention.Cdecl)] public static extern int dpci_puc_e2_write8(int async, int offs, byte value);

        [DllImport(LIB_NAME, CallingConvention = CallingConvention.Cdecl)] public static extern int dpci_qm_set(int passthrough, int level);

        /// <summary>
        /// ROM imports. The map call returns an untyped native pointer that managed code does not
        /// track. The read buffer follows the same rules as dpci_idprom_read.
        /// </summary>
        [DllImport(LIB_NAME, CallingConvention = CallingConvention.Cdecl)] public static extern int dpci_rom_size();
        [DllImport(LIB_NAME, CallingConvention = CallingConvention.Cdecl)] public static extern int dpci_rom_read(uint offset, byte* buffer, uint data_length);
        [DllImport(LIB_NAME, CallingConvention = CallingConvention.Cdecl)] public static extern void* dpci_rom_map();
        [DllImport(LIB_NAME, CallingConvention = CallingConvention.Cdecl)] public static extern int dpci_rom_unmap();

        /// <summary>
        /// SRAM imports. Single values go out as 8-, 16- or 32-bit writes, and blocks through
        /// dpci_sram_write with a raw buffer and length. Buffers from le must be released with lf.
        /// </summary>
        [DllImport(LIB_NAME, CallingConvention = CallingConvention.Cdecl)] public static extern int dpci_sram_size();
        [DllImport(LIB_NAME, CallingConvention = CallingConvention.Cdecl)] public static extern int dpci_sram_read(uint offset, byte* buffer, uint data_length);
        [DllImport(LIB_NAME, CallingConvention = CallingConvention.Cdecl)] public static extern int dpci_sram_write8(uint offset, byte value);
        [DllImport(LIB_NAME, CallingConvention = CallingConvention.Cdecl)] public static extern int dpci_sram_write16(uint offset, ushort value);
        [DllImport(LIB_NAME, CallingConvention = CallingConvention.Cdecl)] public static extern int dpci_sram_write32(uint offset, uint value);
        [DllImport(LIB_NAME, CallingConvention = CallingConvention.Cdecl)] public static extern int dpci_sram_write(uint offset, byte* buffer, uint data_length);
        [DllImport(LIB_NAME, CallingConvention = CallingConvention.Cdecl)] public static extern void* dpci_sram_map();
        [DllImport(LIB_NAME, CallingConvention = CallingConvention.Cdecl)] public static extern int dpci_sram_unmap();

        /// <summary>
        /// Temperature sensor imports. The configure limits are plain ints, and the alarm wait
        /// takes an unsigned timeout in milliseconds.
        /// </summary>
        [DllImport(LIB_NAME, CallingConvention = CallingConvention.Cdecl)] public static extern int dpci_ts_init();
        [DllImport(LIB_NAME, CallingConvention = CallingConvention.Cdecl)] public static extern int dpci_ts_numsensors();
        [DllImport(LIB_NAME, CallingConvention = CallingConvention.Cdecl)] public static extern int dpci_ts_configure(int sensor_no, int high, int low, int crit, int offset, int alarm);
        [DllImport(LIB_NAME, CallingConvention = CallingConvention.Cdecl)] public static extern int dpci_ts_wait_alarm(uint timeout_ms);
        [DllImport(LIB_NAME, CallingConvention = CallingConvention.Cdecl)] public static extern sbyte* dpci_ts_state_name(int state);
    }
}
