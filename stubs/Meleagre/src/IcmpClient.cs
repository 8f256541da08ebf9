// Stands in for the Meleagre.Network ICMP library: echo requests through System.Net.NetworkInformation.Ping.
using System;
using System.Diagnostics;
using System.Net;
using System.Net.NetworkInformation;

namespace Meleagre.Network
{
    public class IcmpClient : IDisposable
    {
        private const int ECHO_REPLY = 0;
        private const int TIME_EXCEEDED = 11;

        private readonly IPAddress address;
        private readonly Ping ping = new Ping();

        public IcmpClient(IPAddress address)
        {
            this.address = address;
        }

        public IcmpClient(IPEndPoint endPoint) : this(endPoint.Address)
        {
        }

        /// <summary>
        /// Sends one echo request of size bytes with the given TTL. Returns the time to the answer
        /// (an echo reply, or a router's time exceeded) and fills message, or TimeSpan.MaxValue
        /// when nothing answered within timeout.
        /// </summary>
        public TimeSpan Ping(int timeout, ushort size, bool dontFragment, short ttl, ref IPMessage message)
        {
            Stopwatch watch = Stopwatch.StartNew();
            PingReply reply = ping.Send(address, timeout, new byte[size], new PingOptions(ttl, dontFragment));
            watch.Stop();

            if (reply.Status != IPStatus.Success && reply.Status != IPStatus.TtlExpired)
            {
                return TimeSpan.MaxValue;
            }

            message = new IPMessage
            {
                SourceAddress = reply.Address,
                Ttl = reply.Options != null ? reply.Options.Ttl : ttl,
                IcmpMessage = new IcmpMessage
                {
                    DataLength = reply.Buffer != null ? reply.Buffer.Length : 0,
                    Type = reply.Status == IPStatus.Success ? ECHO_REPLY : TIME_EXCEEDED
                }
            };
            return reply.Status == IPStatus.Success && reply.RoundtripTime > 0
                ? TimeSpan.FromMilliseconds(reply.RoundtripTime)
                : watch.Elapsed;
        }

        public void Dispose()
        {
            ping.Dispose();
        }
    }
}
