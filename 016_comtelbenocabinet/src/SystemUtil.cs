using System;
using System.IO;
using System.Linq;
using System.Management;

namespace com.telbeno.cabinet
{
    /// <summary>
    /// Facts about the machine the cabinet runs on.
    /// </summary>
    public static class SystemUtil
    {
        /// <summary>
        /// The serial number the maker gave the first disk, or "" when it cannot be read.
        /// </summary>
        public static string getHardDiskSerial()
        {
            try
            {
                if (Environment.OSVersion.Platform == PlatformID.Win32NT)
                {
                    using (ManagementObjectSearcher searcher = new ManagementObjectSearcher("SELECT SerialNumber FROM Win32_PhysicalMedia"))
                    {
                        return searcher.Get().Cast<ManagementObject>()
                            .Select(disk => (disk["SerialNumber"] as string ?? "").Trim())
                            .FirstOrDefault(serial => serial.Length > 0) ?? "";
                    }
                }

                return Directory.GetDirectories("/sys/block")
                    .OrderBy(disk => disk)
                    .Select(disk => Path.Combine(disk, "device", "serial"))
                    .Where(File.Exists)
                    .Select(file => File.ReadAllText(file).Trim())
                    .FirstOrDefault(serial => serial.Length > 0) ?? "";
            }
            catch (Exception)
            {
                return "";
            }
        }
    }
}
