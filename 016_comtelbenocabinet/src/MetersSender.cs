/*
 * Sends meter snapshots to the server in the order they were taken. sendMeters fills a
 * CabinetMeterAnswer from the given IMeterAPI and stamps it with GlobalClock time and the reason
 * name. It then queues the answer and signals the sender thread. SenderLoop drains the queue while
 * SenderUtils.canSendData holds, posting each answer as the multipart field jsonInput on the
 * meters route with the comm token.
 */
using com.telbeno.cabinet.network;
using com.telbeno.common.clock;
using com.telbeno.common.log;
using com.telbeno.common.meters;
using com.telbeno.common.network;
using System;
using System.Collections.Concurrent;
using System.Collections.Specialized;
using System.Threading;

namespace com.telbeno.cabinet
{
    // singleton sender that queues cabinet meters
    // utilizes a queue to preserve order of meter reports
    // -----------------------------------------------------------
    public class MetersSender : Sender
    {
        //logger used in this class
        private static readonly ILog logger = LoggerFactory.getLogger(typeof(MetersSender));

        public static MetersSender instance = new MetersSender();        

        ConcurrentQueue<CabinetMeterAnswer> meters = new ConcurrentQueue<CabinetMeterAnswer>();
        private AutoResetEvent holder = new AutoResetEvent(false);

        // -----------------------------------------------------------
        public MetersSender()
        {
            threadName = "Meters Sender Thread";
        }

        // -----------------------------------------------------------
        public void sendMeters(IMeterAPI meterAPI, NDConst.MeterReason reason)
        {
            CabinetMeterAnswer answer = new CabinetMeterAnswer();
            // Meters are read here, at call time on the caller's thread, not when the report is
            // later sent.
            answer.fillMeters(meterAPI);

            answer.create_timestamp = GlobalClock.NowAsTimestamp();
            answer.reason = reason.ToString();

            meters.Enqueue(answer);

            holder.Set();
        }

        // -----------------------------------------------------------
        public override void SenderLoop()
        {
            // A signal from sendMeters wakes the thread at once; otherwise it re-checks every 250
            // ms.
            holder.WaitOne(250);

            while (SenderUtils.canSendData && meters.Count > 0)
            {
                CabinetMeterAnswer meter;
                // A failed TryDequeue only repeats the loop test.
                if (meters.TryDequeue(out meter))
                {
                    try
                    {
                        string jsonInput = meter.AsJson().ToString();

                        NameValueCollection outgoingQueryString = new NameValueCollection();

                        outgoingQueryString.Add("jsonInput", jsonInput);

                        logger.DEBUG(LogCategory.NETWORK_SEND, "Sending status ", jsonInput);

                        NetworkRoute route = Cabinet.network.networkManager.getRouteFor(CabinetNetwork.SEND_METERS_ROUTE, new System.Collections.Generic.Dictionary<string, string>
                        {
                            {"comm_token", Cabinet.model.comm_token }
                        });

                        string serverUrl = Cabinet.network.networkManager.getUrlFor(CabinetNetwork.SERVER_ENDPOINT, route);
                        // Only exceptions cause a retry; the result of the post is not examined.
                        StableNetworkManager.instance.httpPostMultipart(serverUrl, outgoingQueryString, null, 5000, 2, 5000).callAndWaitForEnd();
                    }
                    catch (Exception ex)
                    {
                        logger.EXCEPTION(LogCategory.NETWORK_SEND, ex, "Failed to send meters");

                        // The report goes to the back of the queue, so reports queued meanwhile
                        // are sent before it; the 5 second pause spaces out the retries.
                        meters.Enqueue(meter);
                        Thread.Sleep(5000);
                    }

                }
            }
        }
    }
}
