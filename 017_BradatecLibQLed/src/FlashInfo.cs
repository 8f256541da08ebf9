namespace Bradatec.LibQLed
{
    /// <summary>
    /// State of the flash memory of an LED adapter, as read by LedController.ReadFlashData.
    /// </summary>
    public class FlashInfo
    {
        /// <summary>Gets the time stamp of the flash content (only for devices with RTC).</summary>
        public uint TimeStamp { get; private set; }

        /// <summary>Gets the flash capacity in bits.</summary>
        public uint FlashSize { get; private set; }

        /// <summary>Gets the number of patterns saved in flash.</summary>
        public uint NumberOfPatterns { get; private set; }

        /// <summary>Gets the number of free bits in flash.</summary>
        public uint FreeMemory { get; private set; }

        internal FlashInfo(QLedFlashInfo_t info)
        {
            TimeStamp = info.time_stamp;
            FlashSize = info.flash_size;
            NumberOfPatterns = info.num_of_patterns;
            FreeMemory = info.free_mem;
        }
    }
}
