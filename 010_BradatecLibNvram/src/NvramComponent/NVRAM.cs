using System;
using System.Linq;
using System.Runtime.InteropServices;


namespace Bradatec.LibNvram.NvramComponent
{
    public class sNvramInventoryOut
    {
        public string driver_product;               /**< name of the driver */                                                 	
        public string driver_version;               /**< version of the driver */                                              
        public string library_product;              /**< name of the VM Lib */                                                 	
        public string library_version;              /**< version of the VM Lib */                                              
        public byte memchips;                      /**< number of NVRAM chips */                                             
        public int memsize;                  /**< single NVRAM chip capacity (bits/byte) depending on 'option_8bit' */               
        /// <summary>
        /// These defaults last only until LoadMarshal runs, so an unloaded object reports one chip
        /// of size 0.
        /// </summary>
        public sNvramInventoryOut()
        {
            driver_product = string.Empty;               /**< name of the driver */                                                 	
            driver_version = string.Empty;               /**< version of the driver */                                              
            library_product = string.Empty;              /**< name of the VM Lib */                                                 	
            library_version = string.Empty;              /**< version of the VM Lib */                                              
            memchips = 1;                      /**< number of NVRAM chips */                                             
            memsize = 0;                  /**< single NVRAM chip capacity (bits/byte) depending on 'option_8bit' */               
        }

        /// <summary>
        /// Each string decodes the whole 32-byte buffer, so any zero padding after the text stays
        /// in the string as '\0' characters. Constructor defaults are replaced even when the native
        /// call failed.
        /// </summary>
        internal void LoadMarshal(sNvramInventoryOutMarshal marshalStruct)
        {
            driver_product = System.Text.Encoding.ASCII.GetString(marshalStruct.driver_product);               /**< name of the driver */                                                 	
            driver_version  = System.Text.Encoding.ASCII.GetString(marshalStruct.driver_version);               /**< version of the driver */                                              
            library_product = System.Text.Encoding.ASCII.GetString(marshalStruct.library_product);              /**< name of the VM Lib */                                                 	
            library_version = System.Text.Encoding.ASCII.GetString(marshalStruct.library_version);              /**< version of the VM Lib */                                              
            memchips = marshalStruct.memchips;                      /**< number of NVRAM chips */                                             
            memsize = marshalStruct.memsize;                  /**< single NVRAM chip capacity (bits/byte) depending on 'option_8bit' */               
        }
    }
    
    public class sNvramFullInventoryOut
    {
        public string driverProduct;                ///< name of the driver                                                   
        public string driverVersion;                ///< version of the driver                                                
        public string libraryProduct;               ///< name of the VM Lib                                                   
        public string libraryVersion;               ///< version of the VM Lib                                                
        public string fpgaVersion;                  ///< FPGA firmware version                                                
        public byte[] platformId;                      ///< Platform Identifier. Pf151-152. Valid for Pf151 onwards. Valid for Pf151 onwards.                                          
        public int memsize;                    ///< single NVRAM chip capacity (bits/byte) depending on 'option_8bit'    
        public byte memchips;                       ///< number of logical NVRAM chips                                        
        public byte numberOfBanks;                  ///< number of NVRAM banks                                                
        public byte capabilities;                  ///< see @ref nvram_capabilities_macro
        /// <summary>
        /// Until LoadMarshal runs, platformId is two zero bytes and both memchips and numberOfBanks
        /// report 1.
        /// </summary>
        public sNvramFullInventoryOut()
        {
            driverProduct = string.Empty;                // name of the driver                                                   
            driverVersion = string.Empty;                // version of the driver                                                
            libraryProduct = string.Empty;               // name of the VM Lib                                                   
            libraryVersion = string.Empty;               // version of the VM Lib                                                
            fpgaVersion = string.Empty;                  // FPGA firmware version                                                
            platformId = new byte[2];                      // Platform Identifier. Pf151-152. Valid for Pf151 onwards. Valid for Pf151 onwards.                                          
            memsize = 0;                    // single NVRAM chip capacity (bits/byte) depending on 'option_8bit'    
            memchips = 1;                       // number of logical NVRAM chips                                        
            numberOfBanks = 1;                  // number of NVRAM banks                                                
            capabilities = 0;                  // see @ref nvram_capabilities_macro
        }

        /// <summary>
        /// The strings keep the zero padding of their fixed buffers, which are 32 bytes each and 16
        /// for fpgaVersion. platformId is copied rather than shared and takes the marshaled length
        /// of 2 bytes.
        /// </summary>
        internal void LoadMarshal(sNvramFullInventoryOutMarshal marshalStruct)
        {
            driverProduct = System.Text.Encoding.ASCII.GetString(marshalStruct.driverProduct);                // name of the driver                                                   
            driverVersion = System.Text.Encoding.ASCII.GetString(marshalStruct.driverVersion);                // version of the driver                                                
            libraryProduct = System.Text.Encoding.ASCII.GetString(marshalStruct.libraryProduct);               // name of the VM Lib                                                   
            libraryVersion = System.Text.Encoding.ASCII.GetString(marshalStruct.libraryVersion);               // version of the VM Lib                                                
            fpgaVersion = System.Text.Encoding.ASCII.GetString(marshalStruct.fpgaVersion);                  // FPGA firmware version                                                
            platformId = new byte[marshalStruct.platformId.Length];                      // Platform Identifier. Pf151-152. Valid for Pf151 onwards. Valid for Pf151 onwards.                                          
            Array.Copy(marshalStruct.platformId, platformId, platformId.Length);
            memsize = marshalStruct.memsize;                    // single NVRAM chip capacity (bits/byte) depending on 'option_8bit'    
            memchips = marshalStruct.memchips;                       // number of logical NVRAM chips                                        
            numberOfBanks = marshalStruct.numberOfBanks;                  // number of NVRAM banks                                                
            capabilities = marshalStruct.capabilities;                  // see @ref nvram_capabilities_macro
        }
    }

    public class NVRAMResult
    {
        /// <summary>
        /// Casts through int, so every NVRAMResultCode with bit 31 set counts as an error and the
        /// warning members do not.
        /// </summary>
        public static bool IsError(NVRAMResultCode code)
        {
            return IsError((int)code);
        }

        /// <summary>
        /// Bit 31 marks an error. Example: 0x83ff0801 is negative as an int and sign-extends, so
        /// the mask gives 0x80000000 and the method returns true. A warning such as 0x04000801, or
        /// the obsolete 0x73ff0801, has bit 31 clear and returns false. Success, 0, also returns
        /// false.
        /// </summary>
        public static bool IsError(int code)
        {
            return (code & 0x80000000) > 0;
        }
        /// <summary>
        /// Used for the UInt32 results of the nvram* imports, where no sign extension is involved.
        /// </summary>
        public static bool IsError(UInt32 code)
        {
            return (code & 0x80000000) != 0;
        }
    }
    public class NVRAMNotificationEventArgs : EventArgs
    {
        public NVRAMNotification MessageFlags{get; internal set;}
        public UInt32 StorageAddress{get; internal set;}
        public UInt32 CRC{get;internal set;}
        public UInt32[] Payload{get;internal set;}

        public NVRAMNotificationEventArgs(NVRAMNotification msg) : this(msg, null, 0, 0) { }
        public NVRAMNotificationEventArgs(NVRAMNotification msg, UInt32[] payload) : this(msg, payload, 0, 0) { }

        /// <summary>
        /// The payload is copied, so later changes to the caller's array do not show through.
        /// Payload is never null: a null payload becomes an empty array. The shorter constructors
        /// set crc and address to 0.
        /// </summary>
        public NVRAMNotificationEventArgs(NVRAMNotification msg, UInt32[] payload, UInt32 crc, UInt32 address)
        {
            MessageFlags = msg;
            if (payload != null)
            {
                Payload = new uint[payload.Length];
                Array.Copy(payload,Payload, payload.Length);
            }
            else
            {
                Payload = new uint[0];
            }    
            CRC=crc;
            StorageAddress = address;           
        }

    }

    /// <summary>
    /// Owns an unmanaged 4-byte block used only as its identity, plus the two callback delegates
    /// handed to native code.
    /// </summary>
    public class NVRAMDevice : IDisposable
    {
        internal IntPtr Context;
        internal InterruptDelegate InterruptDlg;
        internal InterruptClassDelegate InterruptClassDlg;

        public event NVRAMNotificationHandler OnDeviceNotification;

        /// <summary>
        /// Callback for qxt_nvram_init, which carries no context, so every notification is raised
        /// on this device. The payload order is e_data0 to e_data3. Bits of isr outside
        /// NVRAMNotification's flags are kept in the cast value.
        /// </summary>
        internal void isr(ref sNvramDataOut dataOut)
        {
            // With no subscribers, the hardware data is discarded.
            if (OnDeviceNotification != null)
            {
                OnDeviceNotification(this,new NVRAMNotificationEventArgs((NVRAMNotification)dataOut.isr,
                                                                         new uint[] {dataOut.e_data0, dataOut.e_data1, dataOut.e_data2, dataOut.e_data3},
                                                                         dataOut.e_crc, dataOut.e_address));
            }
        }

        /// <summary>
        /// Callback for qxt_nvram_initEx. Native code hands back the pointer given at registration.
        /// Only a pointer that matches this device's Context raises the event; any other value is
        /// dropped without notice.
        /// </summary>
        internal void isrEx(ref sNvramDataOut dataOut, IntPtr cxt)
        {
            //validate that the callback comes to this class
            if (this.Equals(cxt))
            {
                if (OnDeviceNotification != null)
                {
                    OnDeviceNotification(this, new NVRAMNotificationEventArgs((NVRAMNotification)dataOut.isr,
                                                                         new uint[] { dataOut.e_data0, dataOut.e_data1, dataOut.e_data2, dataOut.e_data3 },
                                                                         dataOut.e_crc, dataOut.e_address));
                }
            }
        }



        /// <summary>
        /// Context is a 4-byte unmanaged block whose address serves as this device's identity, for
        /// initEx callbacks and for GetHashCode. Its contents are neither written nor read here,
        /// and AllocHGlobal leaves them uninitialized.
        /// </summary>
        public NVRAMDevice()
        {
            Context = Marshal.AllocHGlobal(sizeof(UInt32));
            // Both delegates are kept in fields so they stay reachable as long as the device is.
            // Native code holds only a function pointer, so the device must stay alive while its
            // callbacks are registered.
            InterruptDlg = new InterruptDelegate(this.isr);
            InterruptClassDlg = new InterruptClassDelegate(this.isrEx);
        }

        /// <summary>
        /// Frees the identity block. Context still holds the old address afterwards, so a disposed
        /// device must not be registered again or compared. Dispose must run only once.
        /// </summary>
        public void Dispose()
        {
            Marshal.FreeHGlobal(Context);
        }

        public override bool Equals(object obj)
        {
            if (obj is NVRAMDevice)
                return Equals((NVRAMDevice)obj);

            if (obj is IntPtr) 
                return Equals((System.IntPtr)obj);

            return false;
        }

        /// <summary>
        /// Compares the hash codes of the two addresses, not the addresses themselves.
        /// </summary>
        public bool Equals(System.IntPtr obj)
        {
            return obj.ToInt64().GetHashCode() == this.GetHashCode();
        }

        /// <summary>
        /// The hash is the Context address, so equality and hashing follow the unmanaged block
        /// rather than the managed instance. It stays stable for the object's life.
        /// </summary>
        public override int GetHashCode()
        {
            return ((IntPtr)Context).ToInt64().GetHashCode();
        }

        /// <summary>
        /// obj must not be null, because GetHashCode is called on it directly.
        /// </summary>
        public bool Equals(NVRAMDevice obj)
        {
            return (obj.GetHashCode() == this.GetHashCode());
        }
    }

    /// <summary>
    /// sender is the NVRAMDevice raising the event.
    /// </summary>
    public delegate void NVRAMNotificationHandler(Object sender, NVRAMNotificationEventArgs e);
    public class NVRAM
    {
        /// <summary>
        /// Every import in this class binds to this file name. The library is loaded on the first
        /// call into any of them.
        /// </summary>
        const string LIB_NAME = "libnvram.dll";

#region Helper Macros
       [Obsolete("Use NVRAMResultCode enum")]
        public const UInt32 QXT_LIB_SUCCESS = (unchecked((UInt32)0));
       [Obsolete("Use NVRAMResultCode enum")]
        public const UInt32 QXT_LIB_NVRAM_ERR = (unchecked((UInt32)0x83ff0000));
       [Obsolete("Use NVRAMResultCode enum")]
        public const UInt32 QXT_LIB_NVRAM_WRN = (unchecked((UInt32)0x73ff0000));
       [Obsolete("Use NVRAMResultCode enum")]
        public const UInt32 QXT_LIB_NVRAM_OFFSET_ERR = (unchecked((UInt32)0x83ff0800)); 
       [Obsolete("Use NVRAMResultCode enum")]
        public const UInt32 QXT_LIB_NVRAM_OFFSET_WRN = (unchecked((UInt32)0x73ff0800));
       [Obsolete("Use NVRAMResultCode enum")]
        public const UInt32 QXT_LIB_NVRAM_INVALID_FUNC_ERR = (unchecked((UInt32)0x83ff0801));
       [Obsolete("Use NVRAMResultCode enum")]
        public const UInt32 QXT_LIB_NVRAM_DEVICE_OPEN_ERR = (unchecked((UInt32)0x83ff0802));
       [Obsolete("Use NVRAMResultCode enum")]
        public const UInt32 QXT_LIB_NVRAM_MEMORY_ERR = (unchecked((UInt32)0x83ff0803));
       [Obsolete("Use NVRAMResultCode enum")]
        public const UInt32 QXT_LIB_NVRAM_INVALID_OPMODE_ERR = (unchecked((UInt32)0x83ff0804));
       [Obsolete("Use NVRAMResultCode enum")]
        public const UInt32 QXT_LIB_NVRAM_SET_BANK_ERR = (unchecked((UInt32)0x83ff0805));
       [Obsolete("Use NVRAMResultCode enum")]
        public const UInt32 QXT_LIB_NVRAM_INVALID_BANK_ERR = (unchecked((UInt32)0x83ff0806));
       [Obsolete("Use NVRAMResultCode enum")]
        public const UInt32 QXT_LIB_NVRAM_IRQ_BUSY_ERR = (unchecked((UInt32)0x83ff0807));
       [Obsolete("Use NVRAMResultCode enum")]
        public const UInt32 QXT_LIB_NVRAM_OPMODE_ACCESS_ERR = (unchecked((UInt32)0x83ff0808));
       [Obsolete("Use NVRAMResultCode enum")]
        public const UInt32 QXT_LIB_NVRAM_OUT_OF_RANGE_ERR = (unchecked((UInt32)0x83ff0809));
       [Obsolete("Use NVRAMResultCode enum")]
        public const UInt32 QXT_LIB_NVRAM_IOCTL_ERR = (unchecked((UInt32)0x83ff080a));
       [Obsolete("Use NVRAMResultCode enum")]
        public const UInt32 QXT_LIB_NVRAM_NO_IRQ_ERR = (unchecked((UInt32)0x83ff080b));
       [Obsolete("Use NVRAMResultCode enum")]
        public const UInt32 QXT_LIB_NVRAM_EVENT_ERR = (unchecked((UInt32)0x83ff080c)); 
       [Obsolete("Use NVRAMResultCode enum")]
        public const UInt32 QXT_LIB_NVRAM_INVALID_ADDRESS_WRN = (unchecked((UInt32)0x73ff0801));
       [Obsolete("Use NVRAMResultCode enum")]
        public const UInt32 QXT_LIB_NVRAM_INVALID_LEN_WRN = (unchecked((UInt32)0x73ff0802));     
#endregion
        #region Definitions
        /// <summary>
        /// These bit values match NVRAMNotification: bits 0 to 5 are completion and event flags,
        /// and bits 13 to 15 are error flags. Change both together.
        /// </summary>
        public const ushort DATA_FAIL = (1 << 0);
        public const ushort BLOCK_COPY_DONE = (1 << 1);
        public const ushort CRC_READY = (1 << 2);
        public const ushort BLOCK_COMPARE_DONE = (1 << 3);
        public const ushort VERIFICATION_ERROR = (1 << 4);
        public const ushort CRC_STORE_ERROR = (1 << 5);
        public const ushort NVRAM_ERROR_CRC = (1 << 15);
        public const ushort NVRAM_ERROR_CPY = (1 << 14);
        public const ushort NVRAM_ERROR_CMP = (1 << 13);
        #endregion

#region old but supported
        /// <summary>
        /// The imports in this class set no CallingConvention and so use the DllImport default,
        /// Winapi. The NvramCallbacks imports and the callback delegates are Cdecl. A new import
        /// must match the convention of its native export.
        /// </summary>
        [DllImport(LIB_NAME, CharSet = CharSet.Ansi)]
        public static extern int qxt_nvram_terminate();

        /// <summary>
        /// Set memory bank and operational mode.
        /// </summary>
        /// <param name="mode">opmode bit mask. Use the literal constants to compose the self. (e.g.: @ref OPMODE_NORMAL | @ref #OPMODE_MIRROR)</param>
        /// <param name="bank">bank bit mask to select the bank to operate with. Use the literal constants to compose the mask. (e.g.: @ref BANK0 | @ref BANK2)</param>
        /// <returns>status - @ref qxt_nvram_definitions</returns>
        [DllImport(LIB_NAME, CharSet = CharSet.Ansi)]
        public static extern int qxt_nvram_set_opmode(int mode, int bank);

        /// <summary>
        /// Get memory bank and operational mode.
        /// </summary>
        /// <param name="mode">Gets the initialized mode.</param>
        /// <param name="bank">Gets the selected bank.</param>
        /// <returns>status - @ref qxt_nvram_definitions</returns>
        [DllImport(LIB_NAME, CharSet = CharSet.Ansi)]
        public static extern int qxt_nvram_get_opmode(out int mode, out int bank);

        /// <summary>
        /// Calculates the CRC of an area in the region.
        /// According the isStore values the user can only calculate the CRC or only store it.
        /// Be carefull: If isStore is FALSE, then the CRC is calculated but not stored in the NVRAM.
        /// If isStore is TRUE, then the CRC is calculated and stored following the next conditions:
        /// If the crcAddress is zero (crcAddress == 0), then the last word of the region is used to store the CRC (default address) .
        /// Else the crcAddress is used as the CRC area address to write. This address must to be a valid NVRAM address.
        /// </summary>
        /// <param name="start">. Offset in the memory.</param>
        /// <param name="length">. Length in words to read.</param>
        /// <param name="bank">. Bank to access.</param>
        /// <param name="isStore">TRUE: calculate the CRC and store it in NVRAM. FALSE: only calculates the CRC.</param>
        /// <param name="crcAddress">crcAddress when isStore is TRUE: If crcAddress == 0, then the CRC is stored at the addres 'start' + 'length'. If crcAddress != 0, then the CRC is stored at the crcAddress provided. Otherwise only calculates the CRC.</param>
        /// <returns>qxt_nvram_definitions</returns>
        [DllImport(LIB_NAME, CharSet = CharSet.Ansi)]
        public static extern int qxt_nvram_calculate_crc(UInt32 start, UInt32 length, byte bank, byte isStore, UInt32 crcAddress);

        /// <summary>
        /// Starts a block copy according the parameters are given.
        /// The result for this command is asynchronous.
        /// To check the status of the command, use a callback registered with @ref qxt_nvram_init
        /// and it is expected to receive a @ref BLOCK_COPY_DONE or @ref BLOCK_COMPARE_DONE respectively.
        /// </summary>
        /// <param name="start">. Offset in the memory.</param>
        /// <param name="length">. Length in words to read.</param>
        /// <param name="bank">. Bank to access.</param>
        /// <returns>QXT_LIB_SUCCESS</returns>
        [DllImport(LIB_NAME, CharSet = CharSet.Ansi)]
        public static extern int qxt_nvram_block_copy(UInt32 start, UInt32 length, byte bank);

        /// <summary>
        /// Starts a block step copy according the parameters are given.
        /// The result for this command is asynchronous.
        /// Then it is expected to receive a @ref BLOCK_COPY_DONE or an error if something is wrong.
        /// The user is responsible for monitoring the progress of the command and to write new copy
        /// request when the data queue is empty.
        /// </summary>
        /// <param name="start">. Offset in the memory.</param>
        /// <param name="length">. Length in words to read.</param>
        /// <param name="bank">. Bank to access.</param>
        /// <returns>QXT_LIB_SUCCESS</returns>
        [DllImport(LIB_NAME, CharSet = CharSet.Ansi)]
        public static extern int qxt_nvram_block_step_copy(UInt32 start, UInt32 length, byte bank);

        /// <summary>
        /// Starts a block step verification according the parameters are given.
        /// The result for this command is asynchronous.
        /// To check the status of the command, use a callback registered with @ref qxt_nvram_init
        /// and it is expected to receive a @ref BLOCK_COPY_DONE or @ref BLOCK_COMPARE_DONE respectively.
        /// </summary>
        /// <param name="start">. Offset in the memory.</param>
        /// <param name="length">. Length in words to read.</param>
        /// <param name="bank">. Bank to access.</param>
        /// <returns>QXT_LIB_SUCCESS</returns>
        [DllImport(LIB_NAME, CharSet = CharSet.Ansi)]
        public static extern int qxt_nvram_block_compare(UInt32 start, UInt32 length, byte bank);

        /// <summary>
        /// Read a 8 bit word from a memory location.
        /// If the Operational mode is different to @ref OPMODE_BANK, then Offsert 0 is the base of the NVRAM memory.
        /// If the Operational mode is @ref OPMODE_BANK, then offset 0 is the bank base.
        /// </summary>
        /// <param name="offset">. Offset in the memory.</param>
        /// <returns></returns>
        [DllImport(LIB_NAME, CharSet = CharSet.Ansi)]
        public static extern int qxt_nvram_readbyte( UInt32 offset, out byte data);

        /// <summary>
        /// Read a 16 bit word from a memory location.
        /// If the Operational mode is different to @ref OPMODE_BANK, then Offsert 0 is the base of the NVRAM memory.
        /// If the Operational mode is @ref OPMODE_BANK, then offset 0 is the bank base.
        /// </summary>
        /// <param name="offset">. Offset in the memory.</param>
        /// <returns></returns>
        [DllImport(LIB_NAME, CharSet = CharSet.Ansi)]
        public static extern int qxt_nvram_readword( UInt32 offset, out UInt16 word);

        /// <summary>
        /// Read a 32 bit word from a memory location.
        /// If the Operational mode is different to @ref OPMODE_BANK, then Offsert 0 is the base of the NVRAM memory.
        /// If the Operational mode is @ref OPMODE_BANK, then offset 0 is the bank base.
        /// </summary>
        /// <param name="offset">. Offset in the memory.</param>
        /// <returns></returns>
        [DllImport(LIB_NAME, CharSet = CharSet.Ansi)]
        public static extern int qxt_nvram_readdword( UInt32 offset, out UInt32 dword);

        /// <summary>
        /// Read a block from a memory location.
        /// If the Operational mode is different to @ref OPMODE_BANK, then Offsert 0 is the base of the NVRAM memory.
        /// If the Operational mode is @ref OPMODE_BANK, then offset 0 is the bank base.
        /// </summary>
        /// <param name="offset">Memory offset to start reading.</param>
        /// <param name="length">Number of bytes to read </param>
        /// <param name="data"> Array of bytes to store the data.</param>
        /// <returns></returns>
        [DllImport(LIB_NAME, CharSet = CharSet.Ansi)]
        public static extern int qxt_nvram_readblock(UInt32 offset, UInt32 length, byte[] data);

        /// <summary>
        /// Write a 8 bit word in the NVRAM.
        /// If the Operational mode is different to @ref OPMODE_BANK, then Offsert 0 is the base of the NVRAM memory.
        /// If the Operational mode is @ref OPMODE_BANK, then offset 0 is the bank base.
        /// </summary>
        /// <param name="offset">. Offset in the memory.</param>
        /// <param name="data">. The data to write</param>
        /// <returns></returns>
        [DllImport(LIB_NAME, CharSet = CharSet.Ansi)]
        public static extern int qxt_nvram_writebyte( UInt32 offset, byte data);

        /// <summary>
        /// Write a 16 bit word in the NVRAM.
        /// If the Operational mode is different to @ref OPMODE_BANK, then Offsert 0 is the base of the NVRAM memory.
        /// If the Operational mode is @ref OPMODE_BANK, then offset 0 is the bank base.
        /// </summary>
        /// <param name="offset">. Offset in the memory.</param>
        /// <param name="word">. The data to write</param>
        /// <returns></returns>
        [DllImport(LIB_NAME, CharSet = CharSet.Ansi)]
        public static extern int qxt_nvram_writeword( UInt32 offset, UInt16 word);

        /// <summary>
        /// Write a 32 bit word in the NVRAM.
        /// If the Operational mode is different to @ref OPMODE_BANK, then Offsert 0 is the base of the NVRAM memory.
        /// If the Operational mode is @ref OPMODE_BANK, then offset 0 is the bank base.
        /// </summary>
        /// <param name="offset">. Offset in the memory.</param>
        /// <param name="dword">. The data to write</param>
        /// <returns></returns>
        [DllImport(LIB_NAME, CharSet = CharSet.Ansi)]
        public static extern int qxt_nvram_writedword( UInt32 offset, UInt32 dword);

        /// <summary>
        /// Write a block in the NVRAM memory.
        /// If the Operational mode is different to @ref OPMODE_BANK, then Offsert 0 is the base of the NVRAM memory.
        /// If the Operational mode is @ref OPMODE_BANK, then offset 0 is the bank base.
        /// </summary>
        /// <param name="offset">Memory offset to start writing.</param>
        /// <param name="length">Number of bytes to write </param>
        /// <param name="data"> Array of bytes to write to the NVRAM.</param>
        /// <returns></returns>
        [DllImport(LIB_NAME, CharSet = CharSet.Ansi)]
        public static extern int qxt_nvram_writeblock(UInt32 offset, UInt32 length, byte[] data);

        /// <summary>
        /// Get the size in bytes of the NVRAM memory.
        /// </summary>
        /// <returns>The size in bytes of each NVRAM chip.</returns>
        [DllImport(LIB_NAME, CharSet = CharSet.Ansi)]
        public static extern int qxt_nvram_get_size(out uint size);

        /// <summary>
        /// Lock access to memory.
        /// Lock access to memory for multiple-instruction transactions that require
        /// more complex control commands. This lock will also lock all other
        /// processes and threads (i.e. the NVRAM is not accessible to anyone) until
        /// the unlock API function is called or until the <i>timeout</i> expires.
        /// </summary>
        /// <param name="timeout">timeout in milliseconds after which mutex is automatically released. If 0, infinite interval.</param>
        /// <returns></returns>
        [DllImport(LIB_NAME, CharSet = CharSet.Ansi)]
        public static extern int qxt_nvram_lock(Int16 timeout);

        /// <summary>
        /// Unlock access to memory.
        /// </summary>
        /// <returns>@ref qxt_nvram_definitions</returns>
        [DllImport(LIB_NAME, CharSet = CharSet.Ansi)]
        public static extern int qxt_nvram_unlock();

#endregion

#region Not yet Supported

        /// <summary>
        /// These return UInt32, so test results with NVRAMResult.IsError(UInt32). resultData is an
        /// out struct of six UInt32 values, 24 bytes, filled by native code.
        /// </summary>
        [DllImport(LIB_NAME, CharSet = CharSet.Ansi)]
        public static extern UInt32 nvramCalculateCrc(UInt32 start, UInt32 length, byte bank, byte isStore, UInt32 crcAddress, out nvramResultData resultData);

        [DllImport(LIB_NAME, CharSet = CharSet.Ansi)]
        public static extern UInt32 nvramBlockCompare(UInt32 start, UInt32 length, byte bank, out nvramResultData resultData);

        [DllImport(LIB_NAME, CharSet = CharSet.Ansi)]
        public static extern UInt32 nvramBlockCopy(UInt32 start, UInt32 length, byte bank, out nvramResultData resultData);

        [DllImport(LIB_NAME, CharSet = CharSet.Ansi)]
        public static extern UInt32 nvramBlockStepCopy(UInt32 start, UInt32 length, byte bank, out nvramResultData resultData);

        /// <summary>
        /// Sets the CRC configuration
        /// </summary>
        /// <param name="crc_type">
        /// NVRAM_CRC32: Sets the CRC32, which is based on the CCITT CRC32, the processor ethernet CRC32 and generates a 32 bit CRC.
        /// NVRAM_CRC16: Sets the CRC16, which is a IBM CRC16 based and generates a 16 bit CRC.
        /// </param>
        /// <returns>qxt_nvram_definitions</returns>
        [DllImport(LIB_NAME, CharSet = CharSet.Ansi)]
        public static extern int qxt_nvram_set_crc(CRC_IDS crc_type);
#endregion

        /// <summary>
        /// The EntryPoint binds this to the native export named like the public wrapper. The
        /// wrapper converts the fixed-size struct into sNvramInventoryOut.
        /// </summary>
        [DllImport(LIB_NAME, EntryPoint = "qxt_nvram_inventory", CharSet = CharSet.Ansi)]
        internal static extern int qxt_nvram_inventory_marshaled(ref sNvramInventoryOutMarshal inv);

        [DllImport(LIB_NAME, EntryPoint = "qxt_nvram_full_inventory", CharSet = CharSet.Ansi)]
        internal static extern int qxt_nvram_full_inventory_marshaled(ref sNvramFullInventoryOutMarshal inv);

        /// <summary>
        /// Takes the delegate stored on NVRAMDevice so that it outlives this call.
        /// </summary>
        [DllImport(LIB_NAME, EntryPoint = "qxt_nvram_init", CharSet = CharSet.Ansi)]
        internal static extern int qxt_nvram_initMarshal(InterruptDelegate nvramIsr);

        /// <summary>
        /// anObjectPtr comes back unchanged as the context argument of every callback.
        /// </summary>
        [DllImport(LIB_NAME, EntryPoint = "qxt_nvram_initEx", CharSet = CharSet.Ansi)]
        internal static extern int qxt_nvram_initExMarshal(InterruptClassDelegate nvramCallback, IntPtr anObjectPtr);

        /// <summary>
        /// Registers the context-free callback. A null device throws before any native call.
        /// </summary>
        public static int qxt_nvram_init(NVRAMDevice device)
        {
            if (device == null)
            { throw new ArgumentNullException(); }
            return qxt_nvram_initMarshal(device.InterruptDlg);
        }

        /// <summary>
        /// Passes the Context address as the callback context, which isrEx later matches against
        /// this device.
        /// </summary>
        public static int qxt_nvram_initEx(NVRAMDevice device)
        {
            if (device == null)
            { throw new ArgumentNullException(); }
            return qxt_nvram_initExMarshal(device.InterruptClassDlg,device.Context);
        }

        /// <summary>
        /// The fields are loaded whether or not ret signals an error, so check ret with
        /// NVRAMResult.IsError before trusting them. inv must not be null. The native call runs
        /// first, so a null inv fails only after it.
        /// </summary>
        public static int qxt_nvram_inventory(sNvramInventoryOut inv)
        {
            sNvramInventoryOutMarshal tempMarshal = new sNvramInventoryOutMarshal();
            int ret = qxt_nvram_inventory_marshaled(ref tempMarshal);
            inv.LoadMarshal(tempMarshal);
            return ret;
        }

        /// <summary>
        /// Same contract as qxt_nvram_inventory: inv is overwritten even when ret is an error, and
        /// a null inv throws only after the native call.
        /// </summary>
        public static int qxt_nvram_full_inventory(sNvramFullInventoryOut inv)
        {
            sNvramFullInventoryOutMarshal tempMarshal = new sNvramFullInventoryOutMarshal();
            int ret = qxt_nvram_full_inventory_marshaled(ref tempMarshal);
            inv.LoadMarshal(tempMarshal);
            return ret;
        }
    }
}
