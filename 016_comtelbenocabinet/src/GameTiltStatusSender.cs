/*
 * Reports the cabinet's tilt status to the server through a queue served by the sender thread.
 * sendTiltStatus snapshots the tilt state into a CabinetStatusAnswer, queues it, records the time
 * and signals the thread. SenderLoop posts each queued answer as the multipart field jsonInput. It
 * then calls automaticStatusSend, which queues a fresh status when nothing is pending and six
 * hours have passed since the last one.
 */
using com.telbeno.cabinet.log;
using com.telbeno.cabinet.network;
using com.telbeno.common.log;
using com.telbeno.common.network;
using System;
using System.Collections.Concurrent;
using System.Collections.Specialized;
using System.Threading;

namespace com.telbeno.cabinet
{
    // singleton sender that queues cabinet tilt statuses
    // utilizes a queue to preserve order of statuses
    // -----------------------------------------------------------
    public class GameTiltStatusSender : Sender
    {
        //logger used in this class
        private static readonly ILog logger = LoggerFactory.getLogger(typeof(GameTiltStatusSender));

        public static GameTiltStatusSender instance = new GameTiltStatusSender();
        /// <summary>
        /// Set by every sendTiltStatus call, so any status, manual or automatic, restarts the
        /// six-hour timer. It holds DateTime.MinValue until the first call.
        /// </summary>
        public DateTime lastTimeSent;

        ConcurrentQueue<CabinetStatusAnswer> statuses = new ConcurrentQueue<CabinetStatusAnswer>();
        private AutoResetEvent holder = new AutoResetEvent(false);

        // -----------------------------------------------------------
        public GameTiltStatusSender()
        {
            threadName = "Game TiltStatus Sender Thread";
        }

        // -----------------------------------------------------------
        public void sendTiltStatus()
        {
            lastTimeSent = DateTime.Now;
            
            CabinetStatusAnswer answer = new CabinetStatusAnswer();
            // The second argument is 1 when the current tilt status has any tilt and 0 otherwise.
            answer.fillData(Cabinet.HAL, Cabinet.status.tilts.hasTilts?1:0, true);

            statuses.Enqueue(answer);

            holder.Set();
        }

        // -----------------------------------------------------------
        public override void SenderLoop()
        {
            // Waits for a signal or at most 250 ms, which also sets how often automaticStatusSend
            // is checked.
            holder.WaitOne(250);

            while (SenderUtils.canSendData && statuses.Count > 0)
            {
                CabinetStatusAnswer status;
                if (statuses.TryDequeue(out status))
                {
                    try
                    {
                        string jsonInput = status.AsJson().ToString();

                        logger.DEBUG(LogCategory.NETWORK_SEND, "Sending status ", jsonInput);

                        string ip = com.telbeno.common.network.IPManager.GetIP(IPManager.ADDRESSFAM.IPv4);

                        if (string.IsNullOrEmpty(ip))
                        {
                            ip = "0.0.0.0";
                        }

                        NetworkRoute route = Cabinet.network.networkManager.getRouteFor(CabinetNetwork.SET_STATUS_ROUTE, new System.Collections.Generic.Dictionary<string, string>
                        {
                            {"comm_token", Cabinet.model.comm_token },
                            {"ip", ip }
                        });

                        string serverUrl = Cabinet.network.networkManager.getUrlFor(CabinetNetwork.SERVER_ENDPOINT, route);

                        NameValueCollection outgoingQueryString = new NameValueCollection();

                        outgoingQueryString.Add("jsonInput", jsonInput);
                        // Only an exception from this call leads to the requeue below; the
                        // returned request state is not inspected.
                        StableNetworkManager.instance.httpPostMultipart(serverUrl, outgoingQueryString, null, 5000, 2, 5000).callAndWaitForEnd();
                    }
                    catch (Exception ex)
                    {
                        logger.ERROR(LogCategory.NETWORK_SEND, "Failed to send status: ", ex.Message);

                        // Requeued at the back; after the 5 second pause the loop goes on while
                        // canSendData holds.
                        statuses.Enqueue(status);
                        Thread.Sleep(5000);
                    }

                }
            }

            // Runs on every pass, even while sending is blocked, so the periodic status is queued
            // and waits there until canSendData is true.
            automaticStatusSend();
        }

        public void automaticStatusSend()
        {
            if(statuses.IsEmpty)
            {
                // While lastTimeSent is still DateTime.MinValue the difference is far above 6
                // hours, so the first pass queues a status if none was sent yet.
                if ((DateTime.Now - lastTimeSent).TotalHours >= 6)
                {
                    logger.DEBUG(LogCategory.NETWORK_SEND, "Sending automatic status every 6 hours");
                    sendTiltStatus();                    
                }
            }
            
        }
    }
}
