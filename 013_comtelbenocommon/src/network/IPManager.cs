using System.Linq;
using System.Net.NetworkInformation;
using System.Net.Sockets;

namespace com.telbeno.common.network
{
    /// <summary>
    /// The addresses of this machine's network interfaces that are up, loopback left out.
    /// </summary>
    public class IPManager
    {
        public enum ADDRESSFAM
        {
            IPv4,
            IPv6
        }

        /// <summary>
        /// The first unicast address of the family on an interface that is up, or null when there
        /// is none.
        /// </summary>
        public static string GetIP(ADDRESSFAM addressFamily)
        {
            AddressFamily family = addressFamily == ADDRESSFAM.IPv4 ? AddressFamily.InterNetwork : AddressFamily.InterNetworkV6;
            return upInterfaces()
                .SelectMany(nic => nic.GetIPProperties().UnicastAddresses)
                .Where(address => address.Address.AddressFamily == family)
                .Select(address => address.Address.ToString())
                .FirstOrDefault();
        }

        /// <summary>
        /// The hardware address of the first interface that is up, as 12 hex digits, or null.
        /// </summary>
        public static string GetMacAddress()
        {
            return upInterfaces()
                .Select(nic => nic.GetPhysicalAddress().ToString())
                .FirstOrDefault(mac => !string.IsNullOrEmpty(mac));
        }

        private static NetworkInterface[] upInterfaces()
        {
            return NetworkInterface.GetAllNetworkInterfaces()
                .Where(nic => nic.OperationalStatus == OperationalStatus.Up && nic.NetworkInterfaceType != NetworkInterfaceType.Loopback)
                .ToArray();
        }
    }
}
