/*
 * Network helpers for the cabinet: multipart uploads of files or streams, zipping a file or
 * directory before upload, and console-style ping, traceroute and adapter info that send their
 * text line by line to an outputCallback. The stream upload is async void, so callers cannot await
 * it and learn its result only through the optional callback. The file-based multipart upload runs
 * synchronously and returns the response text or null. Ping and trace work on a new background
 * thread and call onFinished when done, so their callbacks arrive off the caller's thread;
 * NetworkInfo runs synchronously.
 */
using System;
using System.IO;
using System.Net;
using System.Net.NetworkInformation;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading;
using System.Collections.Generic;
using System.Linq;

using Meleagre.Network;
using com.telbeno.common.network;
using com.telbeno.common.log;
using com.telbeno.common.utils;

namespace com.telbeno.cabinet.network
{
    public static class NetworkUtils
    {
        private static readonly ILog logger = LoggerFactory.getLogger(typeof(NetworkUtils));

        /// <summary>
        /// Posts the stream as a single multipart part named "file" with content type
        /// application/zip. Because it is async void, it returns to its caller at the first await,
        /// before the post finishes. If PostAsync fails, the error is logged and the method ends
        /// without calling responseMessage.
        /// </summary>
        public static async void upload(string url, Stream stream, Action<HttpResponseMessage> responseMessage = null)
        {
            logger.INFO(LogCategory.LOG, " uploading stream to the server");
            var client = new HttpClient();
            var content = new MultipartFormDataContent();
            var part = new StreamContent(stream);
            MediaTypeHeaderValue headerValue = new MediaTypeHeaderValue("application/zip");
            part.Headers.ContentType = headerValue;
            content.Add(part, "file");
            HttpResponseMessage response;
            try
            {
                response = await client.PostAsync(url, content);
            }
            catch (Exception e)
            {
                logger.ERROR(LogCategory.LOG, e, "Error on upload stream");
                return;
            }

            // Reached only when PostAsync produced a response, whatever its status code;
            // non-success statuses are passed on, not treated as errors.
            logger.INFO(LogCategory.LOG , "It was used: " + response.RequestMessage.Method.Method + " on " + response.RequestMessage.RequestUri);
            // With a callback, the response goes to the caller and nothing more is logged; without
            // one, the status and reason are logged here.
            if (responseMessage != null)
            {
                responseMessage(response);
            }
            else
            {
                logger.INFO(LogCategory.LOG,
                    "status: " + response.StatusCode + " - message: " + response.ReasonPhrase + " content: " + response.Content);
            }
        }

        /// <summary>
        /// Reads the whole file into memory and posts it through FormUpload.MultipartFormPost under
        /// the field "file", with a fixed user agent. Only the file's name is sent, not its
        /// directory. Returns the response body as text; any exception from reading the file,
        /// posting or reading the reply is logged and yields null.
        /// </summary>
        public static string uploadMultipart(string url, string filename)
        {
            logger.INFO(LogCategory.LOG, " uploading stream to the server: " + url);
            try {
                WebClient client = new WebClient();
                Dictionary<string, object> postParameters = new Dictionary<string, object>();              
                byte[] fileBytes = File.ReadAllBytes(filename);


                postParameters.Add("file", new com.telbeno.common.network.FormUpload.FileParameter(fileBytes,
                        Path.GetFileName(filename), "application/zip"));



                string userAgent = "Foxglove Terminal";
                HttpWebResponse webResponse =
                    com.telbeno.common.network.FormUpload.MultipartFormPost(url, userAgent, postParameters);

                string responseText;
                using (Stream responseStream = webResponse.GetResponseStream())
                {
                    responseText = new StreamReader(responseStream).ReadToEnd();
                }
                webResponse.Close();
                logger.INFO(LogCategory.LOG , "Response: " + responseText);
                return responseText;

            }
            catch (Exception e)
            {
                logger.ERROR(LogCategory.LOG, e , "Error on upload file");
            }

            return null;
        }
        /// <summary>
        /// Console-style ping built on IcmpClient, reporting each reply and a summary through
        /// callbacks.
        /// </summary>
        public static class Ping
        {
            /// <summary>
            /// Sends 10 echo requests of 32 bytes, with a 5000 ms timeout and TTL 128, to the first
            /// address DNS returns for host. The work runs on a background thread, so the call
            /// returns at once. Lines go to outputCallback as they happen, and onFinished is called
            /// on the resolve-failure path and otherwise after the statistics.
            /// </summary>
            public static void ping(string host, Action<string> outputCallback, Action onFinished)
            {
                ushort buffersize = 32;
                int timeout = 5000;
                short ttl = 128;
                int sentCount = 10;

                // The counters and the reply message are locals captured by the thread delegate;
                // each Ping call fills recievedMessage through ref.
                int notRecievedAnswersCount = 0;
                List<TimeSpan> latencies = new List<TimeSpan>();
                IPMessage recievedMessage = null;

                new Thread(delegate ()
                {
                    IPAddress address;
                    try
                    {
                        // An empty address list makes [0] throw, which lands in the same catch as
                        // a failed lookup.
                        address = Dns.GetHostAddresses(host)[0];
                    }
                    catch
                    {
                        outputCallback("Unable to resolve the specified hostname.");
                        onFinished();
                        return;
                    }

                    try
                    {
                        // When host was given as a literal IP it equals the resolved address, so
                        // the bracketed address is left out.
                        if (host.Equals(address.ToString()))
                        {
                            outputCallback("Pinging " + host + " with " + buffersize + " bytes of data:");
                        }
                        else
                        {
                            outputCallback("Pinging " + host + " [" + address + "] with " + buffersize + " bytes of data:");
                        }

                        using (IcmpClient client = new IcmpClient(address))
                        {
                            for (int remaining = sentCount; remaining > 0; --remaining)
                            {
                                try
                                {
                                    TimeSpan latency = client.Ping(timeout, buffersize, false, ttl, ref recievedMessage);
                                    // TimeSpan.MaxValue is treated as no reply: it counts as lost
                                    // and adds no latency.
                                    if (latency.Equals(TimeSpan.MaxValue))
                                    {
                                        ++notRecievedAnswersCount;
                                        outputCallback("Request timed out.");
                                    }
                                    else
                                    {
                                        latencies.Add(latency);
                                        outputCallback(
                                            string.Format("Reply from {0}: bytes=" + recievedMessage.IcmpMessage.DataLength + ",", recievedMessage.SourceAddress) +
                                            string.Format(" time={0} ms, TTL={1}", Math.Round(latency.TotalMilliseconds), recievedMessage.Ttl)
                                        );
                                    }

                                    // Pads each attempt to about one second, so a 180 ms reply
                                    // sleeps 820 ms. A MaxValue result or a reply of 1000 ms or
                                    // more skips the sleep.
                                    if (latency.TotalMilliseconds < 1000)
                                        Thread.Sleep(1000 - (int) latency.TotalMilliseconds);
                                }
                                catch (Exception exception)
                                {
                                    // An exception on one attempt is reported with its message and
                                    // full text, and the loop moves on to the next attempt.
                                    outputCallback("Network error: " + exception.Message);
                                    outputCallback(exception.ToString());
                                }
                            }
                        }
                    }
                    catch (Exception)
                    {
                        // Errors outside the per-attempt catch, such as from creating the
                        // IcmpClient, end the attempts early; statistics are still printed for
                        // whatever was gathered.
                        outputCallback("Error while pinging the specified host.");
                    }

                    PrintStatistics(address, sentCount, notRecievedAnswersCount, latencies, outputCallback);
                    outputCallback("Ping completed.");
                    onFinished();
                }) { IsBackground = true }.Start();
            }

            /// <summary>
            /// Received is totalCount minus notRecieved, and the loss percent is rounded, so 10
            /// sent with 3 lost gives received = 7 and 30% lost. Min, max and average latency, each
            /// rounded with Math.Round's default to-even rule, are printed only when at least one
            /// reply arrived.
            /// </summary>
            private static void PrintStatistics(IPAddress host, int totalCount, int notRecieved, List<TimeSpan> latencies, Action<string> outputCallback)
            {
                outputCallback(
                    string.Format("Statistics ping for {0}:\n\tPackets: sent = {1}, recieved = {2}, lost = {3}", host, totalCount, (totalCount - notRecieved), notRecieved));
                outputCallback(
                    string.Format("\t({0}% lost)", Math.Round(((double)notRecieved / totalCount) * 100))
                );

                if (latencies.Count > 0)
                {
                    outputCallback("Approximate time:");
                    outputCallback(
                        string.Format("\tMinimal = {0} ms,", Math.Round(latencies.Min().TotalMilliseconds)) +
                        string.Format(" Maximal = {0} ms,", Math.Round(latencies.Max().TotalMilliseconds)) +
                        string.Format(" Average = {0} ms", Math.Round(latencies.Average(timeSpan => timeSpan.TotalMilliseconds)))
                    );
                }
            }
        }


        /// <summary>
        /// Opens the file with FileMode.Open, which throws at once if the file is missing, then
        /// hands the stream to the async upload. This method returns before the upload finishes.
        /// </summary>
        public static void upload(string url, string snapshotFilename, Action<HttpResponseMessage> responseCallback = null)
        {
            logger.DEBUG(LogCategory.LOG, "uploading " + snapshotFilename + " to "+url);
            var snapshot = new FileStream(snapshotFilename, FileMode.Open);
            upload(url, snapshot, responseCallback);
        }

        /// <summary>
        /// Builds the zip path by swapping the file's extension for .zip: "/logs/app.log" becomes
        /// "/logs/app.zip", and a name with no extension just gets ".zip" appended. The upload
        /// through uploadMultipart is synchronous, and its response text, null on failure, is only
        /// logged.
        /// </summary>
        public static void compressAndUpload(string filename, string targetURL, bool includeDirs = false)
        {
            var file = new FileInfo(filename);
            var @ext = file.Extension;
            var zipfile = filename.Substring(0, filename.Length - @ext.Length) + ".zip";
            logger.INFO(LogCategory.LOG , "Compressing ",filename," into ",zipfile);
            // includeDirs passes the full path instead of the bare file name as the second
            // argument to ZipUtils.compressFile.
            if (includeDirs)
            {
                ZipUtils.compressFile(filename, filename, zipfile);
            }
            else {
                ZipUtils.compressFile(filename, file.Name, zipfile);
            }
            var responseText = uploadMultipart(targetURL, zipfile);
            logger.DEBUG(LogCategory.LOG ,"response: "+ responseText);
        }

        /// <summary>
        /// Derives the zip path the same way as compressAndUpload, using FileInfo only for its
        /// Extension. "/data/snap" gives "/data/snap.zip", while a directory named "/data/v1.2" has
        /// Extension ".2" and gives "/data/v1.zip".
        /// </summary>
        public static void compressAndUploadDrectory(string directory, string targetURL)
        {
            var file = new FileInfo(directory);
            var @ext = file.Extension;

            var zipfile = directory.Substring(0, directory.Length - @ext.Length) + ".zip";
            logger.INFO(LogCategory.LOG, "Compressing ", directory, " into ", zipfile);

            ZipUtils.compressDirectory(directory, zipfile);

            var responseText = uploadMultipart(targetURL, zipfile);
            logger.INFO(LogCategory.LOG, "response: ", responseText);
        }

        /// <summary>
        /// Console-style traceroute built on IcmpClient; it sends probes with rising TTL and prints
        /// one line per hop.
        /// </summary>
        public class Trace
        {
            /// <summary>
            /// Probes up to 30 hops with 3 attempts per hop, a 1000 ms timeout each and a 32-byte
            /// payload, on a background thread so the call returns at once. For each hop it prints
            /// the min, max and average of the answered attempts, truncated to whole milliseconds,
            /// then the responder's name and address.
            /// </summary>
            public static void trace(string hostname, Action<string> outputCallback, Action onFinished)
            {
                int port = 33434;
                ushort buffersize = 32;
                int maxHops = 30;
                int timeout = 1000;
                int pingAttemts = 3;

                new Thread(delegate ()
                {
                    IPAddress address;
                    try
                    {
                        address = Dns.GetHostAddresses(hostname)[0];
                    }
                    catch
                    {
                        outputCallback("Unable to resolve specified hostname.");
                        onFinished();
                        return;
                    }

                    // The endpoint pairs the first resolved address with port 33434, and the
                    // IcmpClient is built from it, unlike Ping, which uses the bare address.
                    IPEndPoint remoteEP = new IPEndPoint(address, port);
                    try
                    {
                        if (hostname.Equals(address.ToString()))
                        {
                            outputCallback("Tracing" + " to " + hostname + " with " + buffersize + " bytes of data");
                        }
                        else
                        {
                            outputCallback("Tracing" + " to " + hostname + " [" + address + "] with " + buffersize + " bytes of data");
                        }

                        outputCallback(string.Format("maximum hops: {0}", maxHops));

                        using (IcmpClient client = new IcmpClient(remoteEP))
                        {
                            short ttl = 1;
                            IPMessage resipm = new IPMessage();
                            // hop starts at -1 so the first pass runs, and is then set from the
                            // reply's IcmpMessage.Type. The loop stops when that type is 0 (in
                            // ICMP, an echo reply from the target itself) or when ttl passes 30.
                            for (int hop = -1; hop != 0 && ttl <= maxHops; ++ttl)
                            {
                                List<TimeSpan> pings = new List<TimeSpan>();
                                for (int i = 0; i < pingAttemts; ++i)
                                {
                                    TimeSpan pingsuccess = client.Ping(timeout, buffersize, true, ttl, ref resipm);
                                    pings.Add(pingsuccess);
                                }
                                // A hop where all three attempts return TimeSpan.MaxValue prints a
                                // timeout line and leaves hop unchanged, so tracing goes on to the
                                // next TTL.
                                if (pings.All(l => l.Equals(TimeSpan.MaxValue)))
                                {
                                    outputCallback(string.Format("{0}\tRequest timed out.", ttl));
                                }
                                else
                                {
                                    // Timed-out attempts are dropped so they do not distort the
                                    // min, max and average; at least one attempt remains here.
                                    pings = pings.FindAll(l => !l.Equals(TimeSpan.MaxValue));

                                    outputCallback(
                                        string.Format("{0}", ttl) +
                                        string.Format("\t{0} ms", (int) pings.Min().TotalMilliseconds) +
                                        string.Format("\t{0} ms", (int) pings.Max().TotalMilliseconds) +
                                        string.Format("\t{0} ms\t", (int) pings.Average(t => t.TotalMilliseconds))
                                    );

                                    // If the reverse lookup throws a SocketException, entry stays
                                    // this empty IPHostEntry, whose HostName is null, and only the
                                    // address is printed.
                                    IPHostEntry entry = new IPHostEntry();
                                    try
                                    {
                                        entry = Dns.GetHostEntry(resipm.SourceAddress);
                                    }
                                    catch (System.Net.Sockets.SocketException)
                                    {
                                    }

                                    if (entry.HostName != null)
                                        outputCallback(string.Format("{0} [{1}]", entry.HostName, resipm.SourceAddress));
                                    else
                                        outputCallback(resipm.SourceAddress.ToString());

                                    // resipm is shared by every attempt and hop through ref, so
                                    // this type comes from whatever the last Ping call left in it.
                                    hop = resipm.IcmpMessage.Type;
                                }
                            }
                        }
                    }
                    catch
                    {
                        // Any error inside the tracing loop ends it; the completion line and
                        // onFinished still follow.
                        outputCallback("Some error occured while tracing the specified host.");
                    }

                    outputCallback("Tracing completed.");
                    onFinished();
                }) { IsBackground = true }.Start();
            }
        }

        /// <summary>
        /// Writes a readable report of each Ethernet adapter to outputCallback; it runs
        /// synchronously on the caller's thread.
        /// </summary>
        public static class NetworkInfo
        {
            public static void info(Action<string> outputCallback)
            {

                NetworkInterface[] adapters = NetworkInterface.GetAllNetworkInterfaces();
                foreach (NetworkInterface adapter in adapters)
                {
                    // Adapters of any other NetworkInterfaceType, such as wireless or loopback,
                    // are skipped without output.
                    if (adapter.NetworkInterfaceType == NetworkInterfaceType.Ethernet)
                    {
                        outputCallback("Network adapter name: " + adapter.Name);
                        outputCallback("Network adapter identifier: " + adapter.Id);
                        outputCallback("");
                        outputCallback("Adapter connection status: " + adapter.OperationalStatus.ToString().ToUpper());
                        outputCallback("");

                        {
                            outputCallback("MAC address: ");
                            outputCallback("    " + adapter.GetPhysicalAddress().ToString());
                            outputCallback("");

                            IPInterfaceProperties adapterProperties = adapter.GetIPProperties();
                            outputCallback("IP address: ");

                            foreach (UnicastIPAddressInformation unicastAddres in adapterProperties.UnicastAddresses)
                            {
                                // Any address family other than InterNetwork is labelled IPv6.
                                string addressType = unicastAddres.Address.AddressFamily ==
                                                     System.Net.Sockets.AddressFamily.InterNetwork
                                    ? "IPv4"
                                    : "IPv6";
                                outputCallback("    " + addressType + ": " + unicastAddres.Address + "     Subnet Mask: " +
                                  unicastAddres.IPv4Mask);
                            }

                            outputCallback("");

                            // Only the first gateway is shown, and the heading is left out when
                            // there is none.
                            if (adapterProperties.GatewayAddresses.Count > 0)
                            {
                                outputCallback("Default Gateway: ");
                                outputCallback("    " + adapterProperties.GatewayAddresses[0].Address.ToString());
                            }

                            outputCallback("");

                            int numberDnsServerAddresses = adapterProperties.DnsAddresses.Count;
                            // The heading is printed even when the list is empty.
                            outputCallback("DNS server address: ");
                            if (numberDnsServerAddresses > 0)
                            {
                                for (int x = 0; x < numberDnsServerAddresses; x++)
                                {
                                    outputCallback("    " + adapterProperties.DnsAddresses[x]);
                                }
                            }

                            outputCallback("");
                        }
                        {
                            // Speed is in bits per second, and the integer division drops any
                            // fraction: 2,500,000 gives 2, printed as "2.0Mbps".
                            long speedMbps = adapter.Speed / 1000000;
                            outputCallback("Network interface speed: " + speedMbps.ToString("0.0") + "Mbps ");
                        }

                        outputCallback("Interface description: " + adapter.Description);
                        outputCallback(
                            "Does this interface only receive data packets: " + adapter.IsReceiveOnly.ToString());
                        // Each counter line calls GetIPv4Statistics again, so each line reads its
                        // own snapshot.
                        outputCallback("The number of bytes received by this interface: " +
                                adapter.GetIPv4Statistics().BytesReceived);
                        outputCallback("The number of bytes sent by this interface: " +
                                adapter.GetIPv4Statistics().BytesSent);
                        outputCallback("The number of incoming packets dropped by this interface: " +
                                adapter.GetIPv4Statistics().IncomingPacketsDiscarded);
                        outputCallback("The number of outgoing packets dropped by this interface: " +
                                adapter.GetIPv4Statistics().OutgoingPacketsDiscarded);
                        outputCallback("The number of incoming packets with errors on this interface: " +
                                adapter.GetIPv4Statistics().IncomingPacketsWithErrors);
                        outputCallback("The number of outgoing packets with errors on this interface: " +
                                adapter.GetIPv4Statistics().OutgoingPacketsWithErrors);
                        outputCallback("The number of data packets whose interface protocol is unknown: " +
                                adapter.GetIPv4Statistics().IncomingUnknownProtocolPackets);

                        outputCallback("---------------- -------------------------------------------------- ---");
                    }
                }
            }
        }
    }
}
