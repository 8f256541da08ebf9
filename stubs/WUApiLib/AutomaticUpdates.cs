// Stands in for the Windows Update Agent COM API (wuapi.dll, WUApiLib), absent off Windows.
using Microsoft.Win32;

namespace WUApiLib
{
    public class AutomaticUpdates
    {
        /// <summary>
        /// The Windows Update service is enabled while its service key exists with a start type
        /// other than 4 (disabled), the value the agent writes to switch it off.
        /// </summary>
        public bool ServiceEnabled
        {
            get
            {
                using (RegistryKey key = Registry.LocalMachine.OpenSubKey(@"SYSTEM\CurrentControlSet\Services\wuauserv"))
                    return key != null && !Equals(key.GetValue("Start"), 4);
            }
        }
    }
}
