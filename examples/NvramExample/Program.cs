/*
 * Only an init that reports an error ends early, with exit code 1. The size, read-back and CRC
 * calls run in turn, and terminate is called before the using block disposes the device.
 */
using System;
using Bradatec.LibNvram.NvramComponent;

// Opens the NVRAM, writes a dword, reads it back and has the NVRAM compute the CRC32 of the first 8 bytes.
class Program
{
    static int Main()
    {
        using (NVRAMDevice device = new NVRAMDevice())
        {
            // The handler is attached before init, so any notification the device raises
            // afterwards is printed with its flags, CRC and storage address.
            device.OnDeviceNotification += (sender, e) =>
                Console.WriteLine("Event " + e.MessageFlags + ": CRC 0x" + e.CRC.ToString("x8") + " stored at 0x" + e.StorageAddress.ToString("x"));
            int result = NVRAM.qxt_nvram_initEx(device);
            if (NVRAMResult.IsError(result))
            {
                Console.WriteLine("NVRAM init failed: " + (NVRAMResultCode)result);
                return 1;
            }
            uint size;
            NVRAM.qxt_nvram_get_size(out size);
            Console.WriteLine("NVRAM size: " + size + " bytes");

            NVRAM.qxt_nvram_writedword(0, 0xCAFEBABE);
            uint value;
            result = NVRAM.qxt_nvram_readdword(0, out value);
            // The read's result code is printed next to the value, so a failed read shows in the
            // output.
            Console.WriteLine("Read back: 0x" + value.ToString("X8") + " (" + (NVRAMResultCode)result + ")");

            NVRAM.qxt_nvram_calculate_crc(0, 4, (byte)BANK_IDS.BANK0, 1, 0);
            NVRAM.qxt_nvram_terminate();
            return 0;
        }
    }
}
