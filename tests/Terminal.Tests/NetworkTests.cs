/*
 * Exercises the HTTP layer against a LocalHttpServer whose handler gets each request with its body
 * and returns a status code and body text. StableNetworkManager calls block in callAndWaitForEnd,
 * so those tests need no frames. NetworkManager only sends and delivers answers while
 * processRequests runs, which HostUpdate calls from Update, so those tests drive frames with
 * Engine.Run. Each test disposes its server through using and destroys the manager's game object
 * at the end.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using com.telbeno.common.network;
using UnityEngine;
using Xunit;

namespace Terminal.Tests
{
    public class StableNetworkTests
    {
        [Fact]
        public void JsonIsPostedAndTheAnswerRead()
        {
            using (LocalHttpServer server = new LocalHttpServer((request, body) => Tuple.Create(200, request.ContentType + " " + body)))
            {
                // The handler echoes content type and body, so the answer shows the request went
                // out as application/json with its body unchanged.
                NetworkRequestState state = StableNetworkManager.instance.httpPostJson(server.Url + "echo", "{\"a\":1}", 5000, 2, 10000).callAndWaitForEnd();

                Assert.True(state.result.isAllOK);
                Assert.Equal("application/json {\"a\":1}", state.result.data);
                // Answered on the first call, the request counts no retries.
                Assert.Equal(0, state.result.retries);
            }
        }

        /// <summary>
        /// With 3 passed to httpGet, a 500 reaches the server three times and ends with isNetworkOK
        /// false. A 401 is sent once and counts as a network success, though still not all OK.
        /// </summary>
        [Theory]
        [InlineData(500, 3, false)]
        [InlineData(401, 1, true)]
        public void ServerErrorsAreRetriedButUnauthorizedIsNot(int status, int expectedCalls, bool networkOk)
        {
            using (LocalHttpServer server = new LocalHttpServer((request, body) => Tuple.Create(status, "no")))
            {
                NetworkRequestState state = StableNetworkManager.instance.httpGet(server.Url + "ping", 5000, 3, 10000).callAndWaitForEnd();

                Assert.Equal(expectedCalls, server.RequestCount);
                Assert.Equal((HttpStatusCode)status, state.result.httpStatus);
                Assert.Equal(networkOk, state.result.isNetworkOK);
                Assert.False(state.result.isAllOK);
            }
        }
    }

    [Collection("Engine")]
    public class NetworkManagerTests
    {
        [Fact]
        public void RouteIsCalledAndItsTypedAnswerDeliveredInAFrame()
        {
            // The handler puts the request path into message, so the test can see how the route's
            // placeholder was filled.
            using (LocalHttpServer server = new LocalHttpServer((request, body) => Tuple.Create(200, "{\"status\":\"OK\",\"message\":\"" + request.Url.AbsolutePath + "\"}")))
            {
                NetworkManager.RequestResponse answer = null;
                NetworkManager network = HostUpdate.NetworkManagerWithRoute(server, "keepalive", RequestMethod.GET, "/keepalive/{session_token}", response => answer = response);

                // The dictionary fills {session_token} in the route path, which gives
                // /keepalive/abc.
                network.CALL<Response>("server", "keepalive", new Dictionary<string, string> { { "session_token", "abc" } });
                // Engine.Run advances frames until the route callback has set answer, for at most
                // ten seconds.
                Assert.True(Engine.Run(() => answer != null, TimeSpan.FromSeconds(10)));

                Response response = Assert.IsType<Response>(answer.data);
                Assert.Equal(Status.OK, response.resultStatus);
                Assert.Equal("/keepalive/abc", response.Message);
                Assert.Equal(NetworkManager.NetworkStatus.ONLINE, network.currentStatus);
                UnityEngine.Object.Destroy(network.gameObject);
            }
        }

        /// <summary>
        /// Only the server endpoint is configured. The call naming manufacturer is dropped, and
        /// exactly one request reaches the server.
        /// </summary>
        [Fact]
        public void ARequestThatCannotStartIsDroppedAndTheOthersAreSentOnce()
        {
            using (LocalHttpServer server = new LocalHttpServer((request, body) => Tuple.Create(200, "{\"status\":\"OK\"}")))
            {
                NetworkManager.RequestResponse answer = null;
                NetworkManager network = HostUpdate.NetworkManagerWithRoute(server, "keepalive", RequestMethod.GET, "/keepalive", response => answer = response);

                network.CALL<Response>("server", "keepalive", new Dictionary<string, string>());
                network.CALL<Response>("manufacturer", "keepalive", new Dictionary<string, string>());
                Assert.True(Engine.Run(() => answer != null, TimeSpan.FromSeconds(10)));
                // Another half second of frames gives any repeated or late request time to arrive
                // before the count is checked.
                Engine.Run(() => false, TimeSpan.FromMilliseconds(500));

                Assert.Equal(1, server.RequestCount);
                UnityEngine.Object.Destroy(network.gameObject);
            }
        }

        [Fact]
        public void LongPollHandsOnNotificationsAndDeletesThemWithTheNextPoll()
        {
            // A body may come as text or as an object.
            string first = "{\"answer\":[{\"id\":41,\"data\":{\"type\":\"data-update\",\"body\":\"7\"}},{\"id\":42,\"data\":{\"type\":\"data-update\",\"body\":{\"a\":1}}}]}";
            // The first poll gets the two notifications, and every later poll gets
            // no-new-messages.
            int polls = 0;
            using (LocalHttpServer server = new LocalHttpServer((request, body) => Tuple.Create(200, ++polls == 1 ? first : "no-new-messages")))
            {
                NetworkManager network = NetworkManager.AddToScene();
                network.configureEndpoint("server", server.Url.TrimEnd('/'));
                NetworkLongPoll poll = network.gameObject.AddComponent<NetworkLongPoll>();
                poll.SetNetworkManager(network);
                List<LongPollResponse> received = new List<LongPollResponse>();
                poll.configurePollCallback("/async_poll", received.Add, error => { });
                HostUpdate host = network.gameObject.AddComponent<HostUpdate>();
                // As in NetworkManagerWithRoute, requests only move when HostUpdate calls
                // processRequests each frame.
                host.frame = network.processRequests;

                poll.StartPolling("token-1");
                // Two requests are needed, because the second poll is the one that carries the
                // first answer's ids back for deletion.
                Assert.True(Engine.Run(() => server.RequestCount >= 2, TimeSpan.FromSeconds(10)));
                poll.StopPolling();

                // The text body "7" comes through as 7, and the object body comes through as its
                // JSON text.
                Assert.Equal(new[] { "7", "{\"a\":1}" }, received[0].answer.Select(n => n.data.body));
                Assert.Equal("POST /async_poll {\"tokenKey\":\"token-1\",\"notificationsIdsToDelete\":[]}", server.Requests[0]);
                // The ids 41 and 42 from the first answer go with the next poll, while the first
                // poll deletes nothing.
                Assert.Equal("POST /async_poll {\"tokenKey\":\"token-1\",\"notificationsIdsToDelete\":[41,42]}", server.Requests[1]);
                UnityEngine.Object.Destroy(network.gameObject);
            }
        }
    }

    /// <summary>
    /// Makes the per-frame call that the host makes for the network.
    /// </summary>
    public class HostUpdate : MonoBehaviour
    {
        public Action frame;

        void Update()
        {
            // When frame is unset, the frame does nothing.
            frame?.Invoke();
        }

        /// <summary>
        /// A network manager in the scene whose "server" endpoint is the local server, with one
        /// route whose answers go to onAnswer, and whose requests are processed every frame.
        /// </summary>
        public static NetworkManager NetworkManagerWithRoute(LocalHttpServer server, string route, RequestMethod method, string path, Action<NetworkManager.RequestResponse> onAnswer)
        {
            NetworkManager network = NetworkManager.AddToScene();
            network.configureEndpoint("server", server.Url.TrimEnd('/'));
            network.configureRoute(route, method, path);
            network.configureRouteCallback(route, onAnswer);
            network.gameObject.AddComponent<HostUpdate>().frame = network.processRequests;
            return network;
        }
    }
}
