/*
 * Sends event logs to the server one at a time from a thread-safe queue. scheduleToSend queues a
 * log and signals the sender thread so it wakes at once. Each SenderLoop pass drains the queue
 * while SenderUtils.canSendData holds. Every log becomes a single-item GDLogs batch, posted as
 * JSON with the serial number, comm token and local IPv4 address. A log whose post is not fully
 * OK, or whose post throws, goes back onto the queue.
 */
using com.telbeno.cabinet.log;
using com.telbeno.cabinet.network;
using com.telbeno.common.log;
using com.telbeno.common.network;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Threading;
namespace com.telbeno.cabinet
{
    // singleton event log sender that manages the sending of logs to server
    // utilizes a queue to preserve order of log events
    // -----------------------------------------------------------
    public class EventLogSender : Sender
    {
        //logger used in this class
        private static readonly ILog logger = LoggerFactory.getLogger(typeof(EventLogSender));

        /// <summary>
        /// Shared instance; producers and the started sender thread must use the same one, since
        /// each instance has its own queue.
        /// </summary>
        public static EventLogSender instance = new EventLogSender();

        ConcurrentQueue<EventLog> logsToSend = new ConcurrentQueue<EventLog>();
        /// <summary>
        /// Auto-reset, so several enqueues before the thread wakes still lead to a single pass, and
        /// that pass drains them all.
        /// </summary>
        private AutoResetEvent holder = new AutoResetEvent(false);

        // -----------------------------------------------------------
        public EventLogSender()
        {
            threadName = "Event Log Sender Thread";
        }

        // -----------------------------------------------------------
        public void scheduleToSend(EventLog log)
        {
            logsToSend.Enqueue(log);

            holder.Set();
        }

        // -----------------------------------------------------------
        public override void SenderLoop()
        {            
            // Wakes on a signal or after 250 ms, so logs held back while sending was blocked are
            // retried at least that often.
            holder.WaitOne(250);

            // When the network is down or the session token is invalid, the loop is skipped and
            // the logs stay queued.
            while (SenderUtils.canSendData && !logsToSend.IsEmpty)
            {
                EventLog log;
                if (logsToSend.TryDequeue(out log))
                {
                    List<GDLog> sendlogs = new List<GDLog>();
                    GDLog gDLog = new GDLog();
                    gDLog.id_log = log.id_log;
                    gDLog.type = log.type.ToString();
                    gDLog.code = log.getCodeString();
                    gDLog.description = log.message;
                    // The DateTimeOffset constructor uses the DateTime's Kind, so a local or
                    // unspecified logged date is converted as local time.
                    gDLog.create_timestamp = new DateTimeOffset(log.loggedDate).ToUnixTimeMilliseconds();
                    sendlogs.Add(gDLog);

                    string ip = com.telbeno.common.network.IPManager.GetIP(IPManager.ADDRESSFAM.IPv4);

                    if (string.IsNullOrEmpty(ip))
                    {
                        // A placeholder keeps the ip route parameter present.
                        ip = "0.0.0.0";
                    }

                    NetworkRoute route = Cabinet.network.networkManager.getRouteFor(CabinetNetwork.SEND_LOGS_ROUTE, new System.Collections.Generic.Dictionary<string, string>
                    {
                        {"comm_token", Cabinet.model.comm_token },
                        {"ip", ip }
                    });

                    string serverUrl = Cabinet.network.networkManager.getUrlFor(CabinetNetwork.SERVER_ENDPOINT, route);
                    try
                    {
                        GDLogs gDLogs = new GDLogs
                        {
                            serial_number = Cabinet.model.serial_number.Value,
                            logs = sendlogs.ToArray()
                        };
                        string postData = gDLogs.AsJson().ToString();

                        logger.DEBUG(LogCategory.NETWORK_SEND, "Sending ", sendlogs.Count, " eventlogs: ", serverUrl, " - ", postData);

                        var postResult = StableNetworkManager.instance.httpPostJson(serverUrl, postData, 5000, 2, 5000).callAndWaitForEnd();
                        if (!postResult.result.isAllOK)
                        {
                            logger.DEBUG(LogCategory.NETWORK_SEND, "Failed to send events to server.");
                            // The failed log goes to the back of the queue, behind logs queued
                            // meanwhile, and is retried after the 100 ms pause.
                            logsToSend.Enqueue(log);
                        }

                        Thread.Sleep(100);
                    }
                    catch (Exception ex)
                    {
                        logger.ERROR(LogCategory.NETWORK_SEND, "Failed to send ", sendlogs.Count, " eventlogs, will retry in 5 seconds");
                        logger.EXCEPTION(LogCategory.NETWORK_SEND, ex);
                        // On an exception the log is requeued the same way, and the thread pauses
                        // 5 seconds before re-checking canSendData.
                        logsToSend.Enqueue(log);

                        Thread.Sleep(5000);
                    }

                }
            }
        }
    }
}
