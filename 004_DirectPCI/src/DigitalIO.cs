using System;

namespace DirectPCI
{
    /// <summary>Digital I/O functions.</summary>
    public class DigitalIO
    {
        /// <summary>Query number of digital I/O ports.</summary>
        /// <param name="irqPorts">true to only count IRQ ports; false to count total number of digital I/O ports</param>
        /// <return>Number of ports on success; -(error value) if error.</return>
        public static int dpci_io_numiports(int irqPorts) { return Module1.dpci_io_numiports(irqPorts); }

        /// <summary>Query number of digital output ports.</summary>
        /// <return>Number of output ports on success; -(error value) if error.</return>
        public static int dpci_io_numoports() { return Module1.dpci_io_numoports(); }

        /// <summary>Write a byte to a digital I/O port.</summary>
        /// <param name="port_no">Index of port to write (starting at 0).</param>
        /// <param name="value">Byte to write</param>
        /// <return>On failure, -1 is returned; on success, 0 is returned.</return>
        public static int dpci_io_write_port(int port_no, byte value) { return Module1.dpci_io_write_port(port_no, value); }

        /// <summary>Read-modify-write port</summary>
        /// <param name="port_no">Index of port to mask (starting at 0).</param>
        /// <param name="set">Bitmask specifying bits to set</param>
        /// <param name="clear">Bitmask specifying bits to clear</param>
        /// <param name="toggle">Bitmask specifying bits to toggle</param>
        /// <return>On failure, -1 is returned; on success, 0 is returned.</return>
        public static int dpci_io_change_port(int port_no, byte set, byte clear, byte toggle) { return Module1.dpci_io_change_port(port_no, set, clear, toggle); }

        /// <summary>Write a byte to a port on the digital I/O card -- this function is intended for factory use only and is provided for debug reasons.</summary>
        /// <param name="offset">Byte "offset" in the digital I/O generated board (starting at 0)</param>
        /// <param name="value">Value to write to word offset which has been supplied as the first input-parameter.</param>
        /// <note>Use dpci_io_write_port or dpci_io_change_port instead</note>
        /// <note>You must set debug level 0x8000 to use this function.</note>
        /// <note>On failure, -1 is returned; on success, 0 is returned.</note>
        [Obsolete("use dpci_io_write_port or dpci_io_change_port instead")]
        [Comment("You must set debug level 0x8000 to use this function.")]
        public static int dpci_io_write8(byte offset, byte value) { return Module1.dpci_io_write8(offset, value); }

        /// <summary>Write a 16-bit word to a port on the digital I/O card -- this function is intended for factory use only and is provided for debug reasons.</summary>
        /// <param name="offset">Byte "offset" in the digital I/O generated board (starting at 0)</param>
        /// <param name="value">Value to write to word offset which has been supplied as the first input-parameter.</param>
        /// <note>Use dpci_io_write_port or dpci_io_change_port instead</note>
        /// <note>You must set debug level 0x8000 to use this function.</note>
        /// <returns>On failure, -1 is returned; on success, 0 is returned.</returns>
        [Obsolete("use dpci_io_write_port or dpci_io_change_port instead")]
        [Comment("You must set debug level 0x8000 to use this function.")]
        public static int dpci_io_write16(byte offset, ushort value) { return Module1.dpci_io_write16(offset, value); }

        /// <summary>Write a 32-bit word to a port on the digital I/O card -- this function is intended for factory use only and is provided for debug reasons.</summary>
        /// <param name="offset">Byte "offset" in the digital I/O generated board (starting at 0)</param>
        /// <param name="value">Value to write to word offset which has been supplied as the first input-parameter.</param>
        /// <note>Use dpci_io_write_port or dpci_io_change_port instead</note>
        /// <note>You must set debug level 0x8000 to use this function.</note>
        /// <returns>On failure, -1 is returned; on success, 0 is returned.</returns>
        [Obsolete("use dpci_io_write_port or dpci_io_change_port instead")]
        [Comment("You must set debug level 0x8000 to use this function.")]
        public static int dpci_io_write32(byte offset, uint value) { return Module1.dpci_io_write32(offset, value); }

        /// <summary>Wait for a change to occur on an interrupt enabled digital input port (or change harvesting).</summary>
        /// <param name="port_no">Port index (board-specific).</param>
        /// <param name="int_mask">Port pin I/O mask.</param>
        /// <param name="edge_state">Expected end-state of a detected pin edge</param>
        /// <param name="timeout_ms">Duration, in milliseconds, to wait for the event to occur.</param>
        /// <retrun>On error, -1 is returned; on success, 0 is returned if the event occured; 1 is returned if the timeout interval elapsed.</retrun>
        public static int dpci_io_wait_port(int port_no, byte int_mask, byte edge_state, uint timeout_ms) { return Module1.dpci_io_wait_port(port_no, int_mask, edge_state, timeout_ms); }

        /// <summary>Wait for a change to occur on interrupt enabled digital input ports (or for change harvesting).</summary>
        /// <param name="byMask">Port pin I/O mask.</param>
        /// <param name="byEdgeState">Expected end-state of a detected pin edge</param>
        /// <param name="timeout_ms">Duration, in milliseconds, to wait for the event to occur.</param>
        /// <retrun>On error, -1 is returned; on success, 0 is returned if the event occured; 1 is returned if the timeout interval elapsed.</retrun>
        public static int dpci_io_wait_int(byte byMask, byte byEdgeState, uint timeout_ms) { return Module1.dpci_io_wait_int(byMask, byEdgeState, timeout_ms); }
    }
}
