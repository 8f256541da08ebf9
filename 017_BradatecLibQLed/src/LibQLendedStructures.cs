using System.Runtime.InteropServices;

namespace Bradatec.LibQLed
{
    /// <summary>
    /// Field order, types and SizeConst values must match the native layout; changing any of them
    /// shifts every field after it when marshalled.
    /// </summary>
    struct QLedChannel_t
    {
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 32)]
        public byte[] device_id;
        public byte refresh_rate;	// display refresh rate (warning: SPI: up to 250Hz / 1Wire: up to 60Hz)

        public uint strip_size;	// total pixels per channel
        public uint pattern_size; // in byte
        public uint sync;			// 0: No Sync / 1:Refresh Rate / 2:Cycle Tick
    }

    struct QLedInventory_t
    {
        public ulong lib_version;

        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 32)]
        public byte[] lib_name;
    }

    /// <summary>
    /// These values are compared against raw bytes from supp_devices; 0xFF is also the byte that
    /// ends that list.
    /// </summary>
    public enum SupportedDevice : byte
    {
        APA102_APA102C = 0x00, // just to check for value but No command for return these.
        WS2812B = 0xFF // just to check for value but No command for return these.
    }

    struct QLedAdapterInventory_t
    {
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 32)]
        public byte[] board_name;

        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 32)]
        public byte[] micro_type;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 32)]
        public byte[] micro_vendor;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 16)]
        public byte[] micro_sign;
        public byte micro_bootable;

        public byte channels;
        public ushort max_pxls; // max total pixels per channel
         

        /* Auto Engine properties */
        public byte auto_num; // 0: Disabled
        public ushort auto_pxls;


        /* flash features - Some feature may be missing or disabled */
        public byte supp_playlist;
        /// <summary>
        /// Stored in Mbit; FlashMemoryBytes converts this to bytes.
        /// </summary>
        public ushort flash_size;	// flash capacity in Mbit

        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 32)]
        public byte[] supp_devices;

        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 4)]
        public byte[] fw_rev;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 2)]
        public byte[] protocol_rev;
        /// <summary>
        /// Returned in full by DeviceLibraryVersion, while the API-level version keeps only the low
        /// 32 bits.
        /// </summary>
        public ulong lib_version;

        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 32)]
        public byte[] lib_name;
    }

    struct QLedFlashInfo_t
    {
        public uint time_stamp;		//only for devices with RTC
        /// <summary>
        /// Here the size is in bits, unlike the Mbit field in the adapter inventory.
        /// </summary>
        public uint flash_size;		// shows the flash size in bits

        public uint num_of_patterns;	// shows the number of used patterns save in flash
        public uint free_mem;		// shows the number of free bits in the memory.

        // pointer to pattern info table
        public byte p_table_pointer;
    }
}
