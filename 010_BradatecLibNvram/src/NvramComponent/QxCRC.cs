using System;
using System.Linq;
using System.Runtime.InteropServices;

namespace Bradatec.LibNvram.NvramComponent
{
#region enumerators
    /// <summary>
    /// Matches the capabilities byte of sNvramFullInventoryOut. Test it with a mask per bit.
    /// </summary>
    [Flags]
    public enum CAPABILITY_IDS : byte
    {
        LOGIC_BANK      = (1 << 0), /**< Logical banks.NVRAM banks are managed by PLD */
        SUPPORT_CRC16   = (1 << 1), /**< CRC16 support */
        SUPPORT_MIRROR_32 = (1 << 2),   /**< 32bit MIRROR support setting */
        SUPPORT_64_BIT  =  (1 << 3)
    }

    /// <summary>
    /// This enum is not marked Flags, yet each bank is a single bit and the bank argument of
    /// qxt_nvram_set_opmode is a mask. Banks are combined with |, for example BANK0 | BANK2 = 5.
    /// </summary>
    public enum BANK_IDS : byte
    {
        BANK0 = (1 << 0),
        BANK1 = (1 << 1),
        BANK2 = (1 << 2),
        BANK3 = (1 << 3),
    }

    /// <summary>
    /// OPMODE_NORMAL_64 takes bit 7, value 128, the top bit of the byte, so no further mode fits
    /// without widening the type. qxt_nvram_set_opmode takes the combined mask as an int.
    /// </summary>
    [Flags]
    public enum OPMODE_IDS : byte
    {
        OPMODE_NORMAL = (1 << 0),
        OPMODE_MIRROR = (1 << 1),
        OPMODE_BANK = (1 << 2), // NOTE: Semantics on the new design! When combined with OPMODE_NORMAL, it refers to (DUAL) BANK NORMAL. When combined with OPMODE_MIRROR, it refers to (QUAD) BANK MIRROR
        OPMODE_AUTOVERIFY = (1 << 3),
        OPMODE_CONTIGUOUS_BANKS = (1 << 4),
        OPMODE_RW_SYNC = (1 << 5),
        OPMODE_MIRROR_32BIT = (1 << 6), // NOTE: Only supported on (QUAD) BANK MODE, i.e. put it together with OPMODE_BANK | OPMODE_MIRROR
        OPMODE_NORMAL_64 = (1 << 7),  // NOTE: Only supported on NORMAL MODE in which there is no banking
    }

    public enum COMMAND_IDS : byte
    {
        CMD_GENERATE_CRC = (1 << 0),
        CMD_STORE_CRC = (1 << 1),
        CMD_BLOCK_COPY = (1 << 2),
        CMD_BLOCK_VERIFY = (1 << 3),
    }

    /// <summary>
    /// Passed to qxt_nvram_set_crc as a plain int: 0 selects CRC32 and 1 selects CRC16.
    /// </summary>
    public enum CRC_IDS : int
    {
        NVRAM_CRC32 = 0,
        NVRAM_CRC16 = 1,
    }

    /// <summary>
    /// The values are the raw isr bits from sNvramDataOut and match the NVRAM.DATA_FAIL family of
    /// constants.
    /// </summary>
    [Flags]
    public enum NVRAMNotification : UInt32
    {
        DATA_FAIL = (1 << 0),
        BLOCKCOPY_DONE = (1 << 1),
        CRC_READY = (1 << 2),
        BLOCKCMP_READY = (1 << 3),
        VERIFY_ERR = (1 << 4),
        CRC_ERR = (1 << 5),
        NVRAM_ERROR_CRC = (1 << 15),
        NVRAM_ERROR_CPY = (1 << 14),
        NVRAM_ERROR_CMP = (1 << 13),
    }

        /// <summary>
        /// All errors have bit 31 set and start with 0x83ff08. The warnings start with 0x04 and
        /// have bit 31 clear, so NVRAMResult.IsError treats them as non-errors.
        /// </summary>
        public enum NVRAMResultCode
        {
            Q_SUCCESS = 0,                                          ///< Success                                                                          
            QXT_LIB_NVRAM_INVALID_FUNC_ERR = unchecked((int)0x83ff0801),     ///< Invalid function                                                                 
            QXT_LIB_NVRAM_DEVICE_OPEN_ERR = unchecked((int)0x83ff0802),      ///< NVRAM initialization fails                                                       
            QXT_LIB_NVRAM_MEMORY_ERR = unchecked((int)0x83ff0803),           ///< Wrong function.                                                                 
            QXT_LIB_NVRAM_INVALID_OPMODE_ERR = unchecked((int)0x83ff0804),   ///< Wrong NVRAM operational mode                                                     
            QXT_LIB_NVRAM_SET_BANK_ERR = unchecked((int)0x83ff0805),         ///< Invalid bank. Bank caps could not be detected (sys firm bug)                     
            QXT_LIB_NVRAM_INVALID_BANK_ERR = unchecked((int)0x83ff0806),     ///< Invalid bank value                                                               
            QXT_LIB_NVRAM_IRQ_BUSY_ERR = unchecked((int)0x83ff0807),         ///< The interrupt is busy.                                                           
            QXT_LIB_NVRAM_OPMODE_ACCESS_ERR = unchecked((int)0x83ff0808),    ///< Operation is not support or not allowed                                          
            QXT_LIB_NVRAM_OUT_OF_RANGE_ERR = unchecked((int)0x83ff0809),     ///< Invalid offset                                                                   
            QXT_LIB_NVRAM_IOCTL_ERR = unchecked((int)0x83ff080a),            ///< Writing in a QxPersist device file (IOCTL command)                               
            QXT_LIB_NVRAM_NO_IRQ_ERR = unchecked((int)0x83ff080b),           ///< There is not IRQ available                                                       
            QXT_LIB_NVRAM_EVENT_ERR = unchecked((int)0x83ff080c),            ///< Driver or operative system didn't send BLOCK_COPY_DONE event. See @ref nvramInit
            QXT_LIB_NVRAM_READ_WRITE_ERR = unchecked((int)0x83ff080d),       ///< Read has returned a value different from write                                   
            QXT_LIB_NVRAM_SHUTTING_DOWN_ERR = unchecked((int)0x83ff080e),    ///< A new commands are not allowed when the power off process is running             
            QXT_LIB_NVRAM_TIMEOUT_ERR = unchecked((int)0x83ff080f),          ///< Some operation has reached the time out                                          
            QXT_LIB_NVRAM_INVALID_PARAM_ERR = unchecked((int)0x83ff0810),    ///< Wrong Paramteter   
            QXT_LIB_NVRAM_DATA_VERIFICATION_ERR = unchecked((int)0x83ff0811), ///< Data miscompare at the end of nvramSetOPMode
            QXT_LIB_NVRAM_INVALID_THREAD_PROCESS = unchecked((int)0x83ff0812),  ///< This error occurs when there is more than one thread or process using the library.Only one process is allowed/supported.

            //Warnings
            QXT_LIB_NVRAM_INVALID_ADDRESS_WRN = 0x04000801, ///< Invalid address.Some block operation was bigger than the memory available.
            QXT_LIB_NVRAM_INVALID_LEN_WRN = 0x04000802,     ///< Invalid length.The length was truncated due the address blocks is bigger than the memory available.
        };

#endregion


    // sNvramInventoryOut is used when calling qxt_nvram_inventory

    [StructLayout(LayoutKind.Sequential, Pack = 8)]
    public struct sNvramInventoryOutMarshal
    {
        /// <summary>
        /// Field order and sizes must match the native struct. Four 32-byte arrays fill offsets 0
        /// to 127 and memchips sits at 128. Three padding bytes align memsize to 132, giving 136
        /// bytes in all. Pack 8 changes nothing here, since no field needs more than 4-byte
        /// alignment.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst=32)]
        public Byte[] driver_product;               /**< name of the driver */                                                 	
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 32)]
        public Byte[] driver_version;               /**< version of the driver */                                              
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 32)]
        public Byte[] library_product;              /**< name of the VM Lib */                                                 	
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 32)]
        public Byte[] library_version;              /**< version of the VM Lib */                                              
        public Byte memchips;                      /**< number of NVRAM chips */                                             
        public Int32 memsize;                  /**< single NVRAM chip capacity (bits/byte) depending on 'option_8bit' */               
    }


    // sNvramFullInventoryOutMarshal is used when calling qxt_nvram_full_inventory
    [StructLayout(LayoutKind.Sequential, Pack=8)]
    public struct sNvramFullInventoryOutMarshal
    {
        /// <summary>
        /// Layout: the four 32-byte arrays fill 0 to 127, fpgaVersion 128 to 143 and platformId 144
        /// to 145. Two padding bytes put memsize at 148, and memchips, numberOfBanks and
        /// capabilities take 152 to 154. One final padding byte makes 156 bytes. Any change must be
        /// mirrored in the native struct.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst=32)]
        public Byte[] driverProduct;                ///< name of the driver                                                   
        [MarshalAs(UnmanagedType.ByValArray, SizeConst=32)]
        public Byte[] driverVersion;                ///< version of the driver                                                
        [MarshalAs(UnmanagedType.ByValArray, SizeConst=32)]
        public Byte[] libraryProduct;               ///< name of the VM Lib                                                   
        [MarshalAs(UnmanagedType.ByValArray, SizeConst=32)]
        public Byte[] libraryVersion;               ///< version of the VM Lib                                                
        [MarshalAs(UnmanagedType.ByValArray, SizeConst=16)]
        public Byte[] fpgaVersion;                  ///< FPGA firmware version                                                
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 2)]
        public Byte[] platformId;                      /**< Platform Identifier. Pf151-152. Valid for Pf151 onwards. Valid for Pf151 onwards. */                                          
        public Int32 memsize;                    ///< single NVRAM chip capacity (bits/byte) depending on 'option_8bit'    
        public Byte memchips;                       ///< number of logical NVRAM chips                                        
        public Byte numberOfBanks;                  ///< number of NVRAM banks                                                
        public Byte capabilities;                  ///< see @ref nvram_capabilities_macro
    }

#region structures

    /// <summary>
    ///  @brief Helper structure to return result data from the API calls
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 8)]
    public struct nvramResultData
    {
        /// <summary>
        /// Six UInt32 fields, 24 bytes, with no padding.
        /// </summary>
        public UInt32 value;   ///<If Verification Miscompare, This is the verification value (CRC or other word)
        public UInt32 address; ///<If Verification Miscompare, This is the memory containing the verification value (CRC or other word)
        public UInt32 bank0;   ///<If Verification Miscompare, This is the verification value based on the Bank0 memory        
        public UInt32 bank1;   ///<If Verification Miscompare, This is the verification value based on the Bank1 memory        
        public UInt32 bank2;   ///<If Verification Miscompare, This is the verification value based on the Bank2 memory        
        public UInt32 bank3;   ///<If Verification Miscompare, This is the verification value based on the Bank3 memory        
    }

    [StructLayout(LayoutKind.Sequential, Pack=8)]
    public struct sNvramDataOut
    {
        /// <summary>
        /// Seven UInt32 fields, 28 bytes, passed by reference to both callback delegates. The order
        /// must match what the native side writes.
        /// </summary>
        public UInt32 isr;          /**< ISR register WARNING: only use with @ref nvramInit or when using @ref nvramInstallIsr */
        public UInt32 e_data0;      /**< Register Data 0 */
        public UInt32 e_data1;      /**< Register Data 1 */
        public UInt32 e_data2;      /**< Register Data 2 */
        public UInt32 e_data3;      /**< Register Data 3 */
        public UInt32 e_address;    /**< True Address.  @b NOTE only set if crc ready!*/
        public UInt32 e_crc;        /**< crc value */
    }

#endregion


        /// <summary>
        /// Cdecl must match the native callback type. The handlers copy the fields they need into
        /// new event arguments before returning.
        /// </summary>
        [UnmanagedFunctionPointer(CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
    internal delegate void InterruptDelegate( ref sNvramDataOut InHand );

// sdk_interrupt_t
[UnmanagedFunctionPointer(CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
    internal delegate void InterruptClassDelegate( ref sNvramDataOut InHand, IntPtr context );
}
