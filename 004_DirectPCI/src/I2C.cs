using System;

namespace DirectPCI
{
    /// <summary>I2C-related functions.</summary>
    public class I2C
    {
        /// <summary>Defined in dpci_core_hw.h: EEPROM bus name.</summary>
        [Comment("Defined in dpci_core_hw.h")]
	    public const string EEPROM_BUS_NAME = "IO EEPROM";
        /// <summary>Defined in dpci_core_hw.h: Thermal bus name.</summary>
        public const string THERMAL_BUS_NAME = "IO Thermal";
        /// <summary>Defined in dpci_core_hw.h: Backplane bus name.</summary>
        public const string BP_BUS_NAME = "Backplane";

        /// <summary>Defined in dpci_core_types.h: I2C transfer function return code: Transaction in progress.</summary>
        [Comment("Defined in dpci_core_types.h")]
        public const int RESULT_INPROGRESS = -1;
        /// <summary>Defined in dpci_core_types.h: I2C transfer function return code: Transaction successful.</summary>
        public const int RESULT_SUCCESS = 0;
        /// <summary>Defined in dpci_core_types.h: I2C transfer function return code: Slave not responding.</summary>
        public const int RESULT_NOSLAVE = 1;
        /// <summary>Defined in dpci_core_types.h: I2C transfer function return code: Slave failed to acknowledge.</summary>
        public const int RESULT_TXNAK = 2;
        /// <summary>Defined in dpci_core_types.h: I2C transfer function return code: Bus arbitration lost.</summary>
        public const int RESULT_LOSTARB = 3;
        /// <summary>Defined in dpci_core_types.h: I2C transfer function return code: Transaction timeout.</summary>
        public const int RESULT_TIMEDOUT = 4;
        /// <summary>Defined in dpci_core_types.h: I2C transfer function return code: Internal driver error.</summary>
        public const int RESULT_INTERNALERR = 5;
        /// <summary>Defined in dpci_core_types.h: I2C transfer function return code: Reset failed to bring the bus back to a known state.</summary>
        public const int RESULT_STUCKBUS = 6;
        /// <summary>Defined in dpci_core_types.h: I2C transfer function return code: Bus busy (start/stop condition is asserted by another master or slave).</summary>
        public const int RESULT_BUSBUSY = 7;
        /// <summary>Defined in dpci_core_types.h: I2C transfer function return code: Bus not found.</summary>
        public const int RESULT_NOBUS = 8;
        /// <summary>Defined in dpci_core_types.h: I2C transfer function return code: Input buffer invalid, or input buffer length too long.</summary>
        public const int RESULT_INVALIDBUF = 9;

        /// <summary>Defined in dpci_core_types.h: I2C transfer function option: Don't use a restart condition.</summary>
        public const int OPTIONS_NORESTART = 0x01;
        /// <summary>Defined in dpci_core_types.h: I2C transfer function option: Unlock/reset bus before attempting to perform the transfer.</summary>
        public const int OPTIONS_UNLOCK = 0x02;
        /// <summary>Defined in dpci_core_types.h: I2C transfer function option: Always drive ACK during rx (no NAK); for demostration purposes.</summary>
        public const int OPTIONS_FORCEACK = 0x04;
        /// <summary>Defined in dpci_core_types.h: I2C transfer function option bit mask.</summary>
        public const int OPTIONS_ADDRMASK = 0x18;
        /// <summary>Defined in dpci_core_types.h: I2C transfer function option: use 1-byte memory addressing (7-bit address + R/W); the default mode.</summary>
        public const int OPTIONS_1BYTEADDR = 0x00;
        /// <summary>Defined in dpci_core_types.h: I2C transfer function option: Use 1-byte memory addressing (7-bit address + R/W) if 15-bit slave address is between 0 and 127; otherwise use 2-byte memory addressing (8-bit slave address + R/W + memory byte address + R/W); the 11-bit address mode.</summary>
        public const int OPTIONS_11BITADDR = 0x08;
        /// <summary>Defined in dpci_core_types.h: I2C transfer function option: always use 2-byte memory addressing (7-bit address/25LC512 EEPROMs); the 25LC512 addressing mode.</summary>
        public const int OPTIONS_2BYTEADDR = 0x10;

        /// <summary>Defined in dpci_core_types.h: Maximum I2C command segments.</summary>
        public const int MAX_COMMAND_SEGMENTS = 0x08;

        /// <summary>Defined in dpci_core_i2c.h: Default number of I2C write attempts.</summary>
        public const int _DEFAULT_I2C_ATTEMPTS = 0x03;

        /// <summary>Query number of I2C buses.</summary>
        /// <note>Don't call this frequently; the firmware will not be able to perform bus unlocking operations.</note>
        /// <return>On success, the number of I2C buses (including installed dummy buses are returned to indicate an error; positive value returned on success.</return>
        public static int dpci_i2c_numbuses() { return Module1.dpci_i2c_numbuses(); }

        /// <summary>Get error string associated with an I2C error code.</summary>
        /// <param name="code">I2C error code (enumeration Idp_I2C_results_t.</param>
        /// <return>On success, the error string is returned; null, otherwise.</return>
        public static unsafe String dpci_i2c_error_string(int code) { return helper.toCLRString(Module1.dpci_i2c_error_string(code)); }

        /// <summary>Query error code resulting from last driver I2C transaction with a slave.</summary>
        /// <return>I2C error code if success; -1 on error.</return>
        public static int dpci_i2c_last_error() { return Module1.dpci_i2c_last_error(); }

        /// <summary>Query error string resulting from last driver I2C transaction with a slave.</summary>
        /// <return>The string description of the last transaction status, if success; null, otherwise.</return>
        public static unsafe String dpci_i2c_last_error_string() { return helper.toCLRString(Module1.dpci_i2c_last_error_string());}
	
        /// <summary>Write a byte to an I2C bus a slave.</summary>
        /// <param name="bus">I2C bus number (positive value)</param>
        /// <param name="slave">I2C bus slave address.</param>
        /// <param name="offset">Byte offset in the slave to write to.</param>
        /// <param name="value">Byte value to write.</param>
        /// <note>This function attempts to write _DEFAUL_I2C_ATTEMPTS.</note>
        /// <return>On success, 0 is returned; -1 on error.</return>
        public static int dpci_i2c_write8(int bus, int slave, uint offset, byte value) { return Module1.dpci_i2c_write8(bus, slave, offset, value); }
    }
}
