// Stands in for the Meleagre.Network ICMP library: the answer to an echo request.
using System.Net;

namespace Meleagre.Network
{
    public class IPMessage
    {
        public IPAddress SourceAddress;
        public int Ttl;
        public IcmpMessage IcmpMessage;
    }

    public class IcmpMessage
    {
        public int DataLength;
        /// <summary>
        /// 0 for an echo reply, 11 for time exceeded.
        /// </summary>
        public int Type;
    }
}
