/*
 * Keeps one long-poll request chain running against the "long_poll" route of the "server"
 * endpoint. configurePollCallback registers that route as a POST and directs its responses to
 * OnPollResponseReceived, so SetNetworkManager must be called before it. StartPolling schedules
 * the first send. Each response is parsed and passed to onReceive, and the next send is scheduled
 * through the FSMScheduler, which Update ticks. The ids of received notifications go back in the
 * next request, and requestPending stops StartPolling from starting a second chain while one is
 * running.
 */
using System;
using System.Collections.Generic;
using System.Text.Json;
using com.telbeno.common.fsm;
using com.telbeno.common.log;
using com.telbeno.common.utils;
using UnityEngine;

namespace com.telbeno.common.network
{
    public class NetworkLongPoll : MonoBehaviour
    {
        private static readonly ILog logger = LoggerFactory.getLogger(typeof(NetworkLongPoll));

        private Action<LongPollResponse> onReceive;
        private Action<HttpError> onNetworkError;

        // Public members
        public bool Connected { get; set; } = true;

        private bool pollingEnabled;
        private NetworkManager networkManager;
        private string pollUrl;
        private string formattedUrl;
        private string commToken;
        /// <summary>
        /// True from the first scheduled send until a scheduled send or a response finds polling
        /// stopped.
        /// </summary>
        private bool requestPending = false;

        private FSMScheduler scheduler = new FSMScheduler();

        /// <summary>
        /// Each AsyncPoll holds this same list, not a copy, so a send carries whatever ids the list
        /// holds when the scheduled action serializes it. The list is cleared only on a received
        /// 200, so after a timeout or an HTTP error the same ids are sent again.
        /// </summary>
        private List<Int64> idsToRemove = new List<long>();


        public bool IsPollingAvailable = true;
        public JsonSerializerOptions options = new JsonSerializerOptions() {IncludeFields = true};

        public bool PoolingEnabled
        {
            get => pollingEnabled;
        }

        public void SetNetworkManager(NetworkManager networkManager)
        {
            this.networkManager = networkManager;
        }

        public void StartPolling(string commToken)
        {
            this.commToken = commToken;
            pollingEnabled = true;

            if (!requestPending)
            {
                logger.INFO(LogCategory.LONG_POLL, "Start ", pollUrl);
                // The short delay defers the first send to a later scheduler tick instead of
                // sending right away.
                SendPollRequest(TimeSpan.FromMilliseconds(30));
                requestPending = true;
            }
        }

        public void StopPolling()
        {
            pollingEnabled = false;
            logger.INFO(LogCategory.LONG_POLL, "Stopped polling");
            // A scheduled send or a request already sent ends the chain when it finds polling
            // stopped, and a StartPolling before then continues that chain.
        }


        public void configurePollCallback(string pollUrl, Action<LongPollResponse> onReceive,
            Action<HttpError> onNetworkError)
        {
            this.pollUrl = pollUrl;
            networkManager.configureRoute("long_poll", RequestMethod.POST, pollUrl);
            networkManager.configureRouteCallback("long_poll", OnPollResponseReceived);
            this.onReceive = onReceive;
            this.onNetworkError = onNetworkError;
        }

        private void Update()
        {
            scheduler.Update();
        }

        /// <summary>
        /// Works out the delay in seconds before the next send: 0 after a timeout, 5 after an HTTP
        /// error and 0 after a success, raised to at least 5 while Connected is false. A 500 gives
        /// 5 seconds, and a timeout while disconnected also gives 5. The route is called as
        /// CALL&lt;string&gt;, so data arrives here as raw text, without going through the worker
        /// thread.
        /// </summary>
        private void OnPollResponseReceived(NetworkManager.RequestResponse requestResponse)
        {
            int pollbackTime = 0;
            if (!requestResponse.wasReceived)
            {
                logger.INFO(LogCategory.LONG_POLL, "Timeout.");
            }
            else if (requestResponse.isHttpStatusError)
            {
                pollbackTime = 5;
                logger.ERROR(LogCategory.LONG_POLL, "[Error httpCode: ", requestResponse.code, "] Will retry in ",
                    pollbackTime, " seconds.");
            }
            else
            {
                idsToRemove.Clear();
                string body = requestResponse.data.ToString();
                // When the body contains "no-new-messages" anywhere, nothing is parsed and no ids
                // are collected.
                if (!body.Contains("no-new-messages"))
                {
                    logger.DEBUG(LogCategory.LONG_POLL, "Received", body.Trim());
                    // Newtonsoft reads the notification types' public fields, and its converter
                    // takes a body sent as a number or an object as text.
                    LongPollResponse response = Newtonsoft.Json.JsonConvert.DeserializeObject<LongPollResponse>(body);
                    // onReceive gets the response before its ids are collected. answer may be
                    // null.
                    onReceive(response);

                    if (response.answer != null)
                        foreach (Notification notification in response.answer)
                        {
                            idsToRemove.Add(notification.id);
                        }
                }
                else
                {
                    logger.DEBUG(LogCategory.LONG_POLL, "NO MESSAGE");
                }
            }

            if (this.pollingEnabled)
            {
                if (!Connected)
                {
                    pollbackTime = Math.Max(pollbackTime, 5);
                }

                SendPollRequest(TimeSpan.FromSeconds(pollbackTime));
            }

            else
            {
                requestPending = false;
            }
        }

        /// <summary>
        /// The scheduled action builds the JSON only when it runs, and it ends the chain if polling
        /// has been stopped by then. Passing nulls for route parameters, headers and postData
        /// selects the first CALL&lt;T&gt; overload: a JSON body, 2 retries, readWriteTimeout 5000
        /// and timeout 180000.
        /// </summary>
        private void SendPollRequest(TimeSpan delay)
        {
	        logger.DEBUG(LogCategory.LONG_POLL, "poll request active");
            AsyncPoll pollData = new AsyncPoll();
            pollData.notificationsIdsToDelete = idsToRemove;
            pollData.tokenKey = commToken;

            scheduler.schedule(delay, () =>
            {
                if (pollingEnabled)
                {
                    networkManager.CALL<string>("server", "long_poll", null, null, null,
                        pollData.toJson(), 2, 5000,
                        180000);
                }
                else
                {
                    requestPending = false;
                }
            }, false);
        }
    }
}
