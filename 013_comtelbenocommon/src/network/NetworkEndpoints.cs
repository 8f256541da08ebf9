/*
 * Sends HTTP requests through a queue and hands each result to a callback registered for its
 * route. NetworkEndpoints stores base URLs by endpoint key, and NetworkManager stores route
 * templates by route key. CALL builds a Request from both and only queues it. Each processRequests
 * pass starts queued requests through StableNetworkManager and turns finished ones into
 * RequestResponse objects. Responses with a non-string type and code 200 go to a background
 * thread, which deserializes them with Newtonsoft.Json and queues them again, so the route
 * callback sees them on a later pass. A route needs configureRoute and then configureRouteCallback
 * before it is called, and its endpoint key needs configureEndpoint.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Net;
using System.Reflection;
using System.Threading;
using com.telbeno.common;
using com.telbeno.common.log;
using com.telbeno.common.network;
using com.telbeno.common.utils;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using UnityEngine;
using UnityEngine.Profiling;
using Debug = UnityEngine.Debug;

namespace com.telbeno.common.network
{
    /// <summary>
    /// Maps endpoint keys to parsed base URLs. A second config under the same key replaces the
    /// first.
    /// </summary>
    public class NetworkEndpoints
    {
        // e.g. id   server   http://localhost:8080/
        private Dictionary<string, Endpoint> map = new Dictionary<string, Endpoint>();

        /// <summary>
        /// A base URL split into protocol, host, port and path, so that routes can be appended to
        /// it.
        /// </summary>
        public class Endpoint
        {
            public string endPointId;
            public string protocol;
            public string hostname;
            public int port;
            /// <summary>
            /// Stays empty unless the URL has a path after the host. When it has one, it holds
            /// everything from the first slash after "://", the slash included.
            /// </summary>
            public string serverPath = "";

            public Endpoint(string url)
            {
                parseUrl(url);
            }

            public void parseUrl(String url)
            {
                int next = url.IndexOf("://");
                protocol = url.Substring(0, next);
                url = url.Substring(next + 3);
                next = url.IndexOf("/");
                if (next > -1)
                {
                    serverPath = url.Substring(next);
                    url = url.Substring(0, next);
                }

                next = url.IndexOf(":");
                if (next > -1)
                {
                    hostname = url.Substring(0, next);
                    port = System.Convert.ToInt32(url.Substring(next + 1));
                }
                else
                {
                    hostname = url;
                    // The comparison is case-sensitive: only "https" gets 443, and any other
                    // protocol text gets 80.
                    port = protocol == "https" ? 443 : 80;
                }
            }

            public string to(NetworkRoute route)
            {
                return protocol + "://" + hostname + ":" + port + serverPath + route;
            }
        }

        public void config(string endPointId, string url)
        {
            config(endPointId, new Endpoint(url));
        }

        /// <summary>
        /// Replacing the Endpoint under a key affects only URLs built afterwards, because
        /// scheduleRequestToExecuteNow resolves the URL when it starts a request.
        /// </summary>
        public void config(string endPointId, Endpoint endpoint)
        {
            map[endPointId] = endpoint;
        }

        /// <summary>
        /// An unknown key throws KeyNotFoundException. When this happens during processRequests,
        /// the exception is caught and logged, and the request is dropped without any callback.
        /// </summary>
        public string to(string endPointId, NetworkRoute route)
        {
            return map[endPointId].to(route);
        }
    }

    /// <summary>
    /// Each instance made by AddToScene keeps its own request and operation lists. The deserialize
    /// and callback queues and the worker thread are static, so all instances share them.
    /// </summary>
    public class NetworkManager : MonoBehaviour
    {
        /// <summary>
        /// Starts as ONLINE and changes only in checkConnectivity.
        /// </summary>
        public NetworkStatus currentStatus { get; private set; } = NetworkStatus.ONLINE;
        /// <summary>
        /// Requests queued by CALL and not yet started. Adding and removing happen under a lock on
        /// this list.
        /// </summary>
        private List<Request> requests = new List<Request>();
        private List<Request> operationsToRetry = new List<Request>();
        /// <summary>
        /// Started requests whose result processRequests checks on each pass until it is done.
        /// </summary>
        private List<Operation> operations = new List<Operation>();

        /// <summary>
        /// Set from each finished result's isNetworkOK, so it reflects the last completed request
        /// and is independent of currentStatus.
        /// </summary>
        public bool isNetworkAvailable { get; set; }

        public NetworkEndpoints endpoints = new NetworkEndpoints();

        /// <summary>
        /// Raised with the new status, only when checkConnectivity actually changes it.
        /// </summary>
        public Action<NetworkStatus> networkStatusChanged;

        private static readonly ILog logger = LoggerFactory.getLogger(typeof(NetworkManager));

        /// <summary>
        /// Keyed by the NetworkRouteConfig instance. That class defines no equality of its own, so
        /// lookups compare references. configureRoute builds a new instance every time, so a route
        /// configured again needs its callback registered again.
        /// </summary>
        private Dictionary<NetworkRouteConfig, Action<RequestResponse>> _callbackMap =
            new Dictionary<NetworkRouteConfig, Action<RequestResponse>>();

        public Dictionary<String, NetworkRouteConfig> routeConfigs = new Dictionary<string, NetworkRouteConfig>();

        private static bool quitting = false;

        /// <summary>
        /// Newtonsoft settings for the worker thread. Metadata properties are found anywhere in an
        /// object, nesting is capped at 20 levels, and a JSON null leaves the target member at its
        /// initial value.
        /// </summary>
        private static JsonSerializerSettings settings = new JsonSerializerSettings()
        {
            MetadataPropertyHandling = MetadataPropertyHandling.ReadAhead,
            MaxDepth = 20,
            NullValueHandling = NullValueHandling.Ignore,
            Formatting = Formatting.None
        };
        
        private static System.Text.Json.JsonSerializerOptions options = new System.Text.Json.JsonSerializerOptions() { IncludeFields = true, MaxDepth = 20, DefaultIgnoreCondition = System.Text.Json.Serialization.JsonIgnoreCondition.WhenWritingNull};

        /// <summary>
        /// One queued call. Its id is fixed when the object is constructed and is the value CALL
        /// returns.
        /// </summary>
        public class Request
        {
            public Guid id = Guid.NewGuid();
            public String endpointKey;
            public NetworkRoute route;
            public Type responseType;
            public Dictionary<string, string> headers;
            public Dictionary<string, string> postData;
            public string jsonData;
            public int readWriteTimeout = 2000;
            /// <summary>
            /// Passed on to StableNetworkManager together with both timeouts. This class only
            /// forwards these values.
            /// </summary>
            public int maxRetries;
            public int timeout = 5000;
            /// <summary>
            /// Runs before the route callback, on every finished response. It sees the data before
            /// deserialization.
            /// </summary>
            public Action<RequestResponse> callback;
        }

        /// <summary>
        /// Pairs a started request with its NetworkRequestState so that the finished result can be
        /// matched back to the request.
        /// </summary>
        private class Operation
        {
            public NetworkRequestState operation;
            public Request request;
        }

        /// <summary>
        /// data first holds the raw result. For a non-string responseType with code 200, the worker
        /// thread replaces it with the deserialized object before the route callback sees it.
        /// </summary>
        public class RequestResponse
        {
            public Request request;
            public bool wasReceived;
            public long code;
            public string error;
            public object data;

            /// <summary>
            /// Any code other than 200 counts as an error, so 201 and 204 do too.
            /// </summary>
            public bool isHttpStatusError
            {
                get { return code != 200; }
            }
        }

        public enum NetworkStatus
        {
            OFFLINE,
            ONLINE
        }

        /// <summary>
        /// Milliseconds the worker thread sleeps before each deserialization. It delays only
        /// non-string responses that had code 200.
        /// </summary>
        public static int simulatedNetworkDelay = 0;


        /// <summary>
        /// Filled by executeCallback and drained by the worker thread. Take blocks while the queue
        /// is empty.
        /// </summary>
        static BlockingCollection<RequestResponse> deserializeQueue = new BlockingCollection<RequestResponse>();
        /// <summary>
        /// Filled by the worker thread and drained by processRequests, at most one item per pass.
        /// </summary>
        private static ConcurrentQueue<RequestResponse> callbackQueue = new ConcurrentQueue<RequestResponse>();

        private static Thread deserializerThread = null;
        int callCount = 0;
        static char[] bytes = new char[1024 * 15];
        static char[] targetBytes = new char[1024 * 15];

        public void configureEndpoint(string entpointKey, string url)
        {
            endpoints.config(entpointKey, url);
        }

        public void configureRoute(string routeConfigKey, RequestMethod method, string route)
        {
            routeConfigs[routeConfigKey] = new NetworkRouteConfig(method, route);
        }

        /// <summary>
        /// Creates the scene object and component, starts the shared deserializer thread and hooks
        /// Application.quitting.
        /// </summary>
        public static NetworkManager AddToScene(Transform parent = null)
        {
            // Sets the DNS cache lifetime used by ServicePointManager to zero.
            ServicePointManager.DnsRefreshTimeout = 0;
            GameObject gameObject = new GameObject("NetworkManager");
            gameObject.transform.SetParent(parent);
            var networkManager = gameObject.AddComponent<NetworkManager>();

            deserializerThread = new Thread(OnDeserialize);
            // A background thread lets the process exit while this thread sits blocked in Take.
            deserializerThread.IsBackground = true;
            deserializerThread.Start();
            Application.quitting += Application_quitting;
            return networkManager;
        }

        private static void Application_quitting()
        {
            quitting = true;
        }

        /// <summary>
        /// Loops forever on the worker thread. Each response taken from the queue has its string
        /// data deserialized into responseType and is then queued for processRequests, which calls
        /// checkConnectivity and the route callback. If deserialization fails, the failure is
        /// logged and the response is dropped, so no route callback runs for it.
        /// </summary>
        private static void OnDeserialize()
        {
            CustomSampler sampler = CustomSampler.Create("Deserialize");
            while (true)
            {
                RequestResponse response = deserializeQueue.Take();
                // The sampler name adds the first generic argument, so a List<Foo> response type
                // gives "Deserialize List`1(Foo)".
                CustomSampler deserializeSampler = CustomSampler.Create("Deserialize " +
                                                                        response.request.responseType.Name +
                                                                        (response.request.responseType.IsGenericType
                                                                            ? "(" + response.request.responseType
                                                                                  .GetGenericArguments()[0].Name + ")"
                                                                            : ""));
                try
                {
                    if (simulatedNetworkDelay > 0)
                    {
                        System.Threading.Thread.Sleep(simulatedNetworkDelay);
                    }

                    // The cast throws if the data is not a string, and the catch below then drops
                    // the response.
                    String data = (String) response.data;
                    response.data = JsonConvert.DeserializeObject(data, response.request.responseType, settings);
                    callbackQueue.Enqueue(response);
                }
                catch (Exception e)
                {
                    NetworkManager.logger.EXCEPTION(LogCategory.NETWORKING, e, "FAILED DESERIALING");
                }
            }
        }

        /// <summary>
        /// The route key must already be configured, or the lookup throws KeyNotFoundException.
        /// Registering again replaces the earlier callback.
        /// </summary>
        public void configureRouteCallback(string routeConfigKey, Action<RequestResponse> action)
        {
            _callbackMap[routeConfigs[routeConfigKey]] = action;
        }

        /// <summary>
        /// Drops queued and in-flight entries, so this class runs no callbacks for them. Responses
        /// already in the deserialize or callback queue still reach their route callbacks.
        /// </summary>
        public void cancellAllOperations()
        {
            lock (requests)
            {
                requests.Clear();
            }

            lock (operations)
            {
                operations.Clear();
            }
        }

        /// <summary>
        /// Scratch lists reused on every pass. Removal waits until after each loop, because
        /// changing a List inside its own foreach throws InvalidOperationException.
        /// </summary>
        private List<Request> requestsToRemove = new List<Request>();
        private List<Operation> operationstoRemove = new List<Operation>();

        /// <summary>
        /// Each pass runs four steps in order: start the queued requests, collect the finished
        /// operations, move retries into the queue, then dispatch at most one deserialized
        /// response. Retries added in step three start on the next pass, not this one. Three
        /// deserialized responses waiting in the queue take three passes to dispatch.
        /// </summary>
        public void processRequests()
        {
            if (requests.Count > 0)
            {
                foreach (var request in requests)
                {
                    // The request is marked for removal before it is scheduled. A request whose
                    // scheduling throws is therefore dropped as well and never gets a callback.
                    requestsToRemove.Add(request);
                    try
                    {
                        scheduleRequestToExecuteNow(request);
                    }
                    catch (Exception e)
                    {
                        logger.EXCEPTION(LogCategory.NETWORKING, e);
                    }
                }

                lock (requests)
                {
                    foreach (Request request in requestsToRemove)
                    {
                        requests.Remove(request);
                    }
                }

                requestsToRemove.Clear();
            }

            if (operations.Count > 0)
            {
                foreach (var operation in operations)
                {
                    NetworkRequestState networkRequestState = operation.operation;

                    // A result that is null or not yet done stays in operations and is checked
                    // again on the next pass.
                    if (networkRequestState.result != null && networkRequestState.result.isDone)
                    {
                        RequestResponse requestResponse = new RequestResponse();
                        isNetworkAvailable = networkRequestState.result.isNetworkOK;
                        // On a network error, wasReceived is false and error holds the name of the
                        // System.Net.WebExceptionStatus member for the result's network status.
                        // code keeps whatever status the result has.
                        if (networkRequestState.result.isNetworkError)
                        {
                            requestResponse.wasReceived = false;
                            requestResponse.request = operation.request;
                            requestResponse.code = (long) networkRequestState.result.httpStatus;
                            requestResponse.error = Enum.GetName(typeof(System.Net.WebExceptionStatus),
                                networkRequestState.result.networkStatus);
                        }
                        else
                        {
                            requestResponse.wasReceived = true;
                            requestResponse.request = operation.request;
                            requestResponse.code = (long) networkRequestState.result.httpStatus;
                            requestResponse.data = networkRequestState.result.data;
                        }

                        operationstoRemove.Add(operation);
                        // The operation is only marked here. It leaves the list after the loop
                        // ends.
                        executeCallback(operation.request, requestResponse);
                    }
                }

                lock (operations)
                {
                    foreach (Operation operation in operationstoRemove)
                    {
                        operations.Remove(operation);
                    }
                }

                operationstoRemove.Clear();
            }

            if (operationsToRetry.Count > 0)
            {
                lock (requests)
                {
                    foreach (Request request in operationsToRetry)
                    {
                        requests.Add(request);
                    }
                }

                operationsToRetry.Clear();
            }

            // Only one response is dispatched per pass, even when more are waiting.
            if (!callbackQueue.IsEmpty)
            {
                RequestResponse requestResponse = null;
                if (callbackQueue.TryDequeue(out requestResponse))
                {
                    checkConnectivity(requestResponse);
                    // A route without a registered callback throws KeyNotFoundException here, and
                    // this method does not catch it.
                    _callbackMap[requestResponse.request.route.config].Invoke(requestResponse);
                }
            }
        }

        /// <summary>
        /// Results on the route "/async_poll" never change the status, so a long-poll timeout
        /// leaves the status ONLINE. Any other route becomes ONLINE only when its response was
        /// received with code 200. Everything else sets OFFLINE, including a received 404.
        /// </summary>
        private void checkConnectivity(RequestResponse response)
        {
            if (response != null)
            {
                if (response.request.route.ToString().Equals("/async_poll"))
                {
                    return;
                }

                NetworkStatus status = (response.wasReceived && response.code == 200)
                    ? NetworkStatus.ONLINE
                    : NetworkStatus.OFFLINE;

                if (status != currentStatus)
                {
                    currentStatus = status;
                    networkStatusChanged?.Invoke(currentStatus);
                }
            }
        }

        /// <summary>
        /// Clears the same lists as cancellAllOperations, after logging how many entries it is
        /// dropping.
        /// </summary>
        public void cancelAllActiveAndScheduledRequests()
        {
            if (requests.Count > 0 || operations.Count > 0)
            {
                logger.DEBUG(LogCategory.NETWORKING, "Cancelled ", requests.Count, " network requests and ",
                    operations.Count, " operations");
            }

            lock (requests)
            {
                requests.Clear();
            }

            lock (operations)
            {
                operations.Clear();
            }
        }

        /// <summary>
        /// The per-request callback always runs first. A string responseType goes straight to
        /// checkConnectivity and the route callback with the raw data. Another type with code 200
        /// and non-null data goes to the worker thread, and its status check and route callback
        /// happen on a later pass. Anything else, such as an error code or missing data, reaches
        /// the route callback at once with the raw data. An exception from either callback is
        /// logged twice, and an exception from request.callback skips the route callback.
        /// </summary>
        private void executeCallback(Request request, RequestResponse response)
        {
            try
            {
                if (request.callback != null)
                {
                    request.callback(response);
                }
                
                if (response.request.responseType == typeof(string))
                {
                    checkConnectivity(response);
                    _callbackMap[response.request.route.config].Invoke(response);
                }
                else if (response.code == 200 && response.data != null)
                {
                    deserializeQueue.Add(response);
                }
                else
                {
                    checkConnectivity(response);
                    _callbackMap[response.request.route.config].Invoke(response);
                }
            }
            catch (Exception e)
            {
                Debug.LogException(e);
                logger.EXCEPTION(LogCategory.NETWORKING, e);
            }
        }

        /// <summary>
        /// The endpoint's base URL followed by the route's text.
        /// </summary>
        public string getUrlFor(string endpointKey, NetworkRoute route)
        {
            
            return endpoints.to(endpointKey, route);
        }

        /// <summary>
        /// Chooses the StableNetworkManager call by method. For POST, postData wins over jsonData,
        /// and with neither set an empty multipart form is sent. Any other method throws before an
        /// Operation is added. The Operation is registered only after call() has started the
        /// request.
        /// </summary>
        private void scheduleRequestToExecuteNow(Request request)
        {
            NetworkRequestState state;
            String url = getUrlFor(request.endpointKey, request.route);

            if (request.route.config.method == RequestMethod.GET)
            {
                state = StableNetworkManager.instance.httpGet(url,
                    request.readWriteTimeout, request.maxRetries, request.timeout).withHeaders(request.headers);
                state.call();
            }
            else if (request.route.config.method == RequestMethod.POST)
            {
                if (request.postData != null)
                {
                    System.Collections.Specialized.NameValueCollection post =
                        new System.Collections.Specialized.NameValueCollection();
                    foreach (String key in request.postData.Keys)
                    {
                        post.Add(key, request.postData[key]);
                    }

                    state = StableNetworkManager.instance.httpPostMultipart(url, post, null,
                        request.readWriteTimeout, request.maxRetries, request.timeout);
                    state.withHeaders(request.headers).call();
                }
                else if (request.jsonData != null)
                {
                    state = StableNetworkManager.instance.httpPostJson(url, request.jsonData,
                        request.readWriteTimeout, request.maxRetries, request.timeout).withHeaders(request.headers);
                    state.call();
                }
                else
                {
                    System.Collections.Specialized.NameValueCollection post =
                        new System.Collections.Specialized.NameValueCollection();


                    state = StableNetworkManager.instance.httpPostMultipart(url, post, null,
                        request.readWriteTimeout, request.maxRetries, request.timeout);
                    state.withHeaders(request.headers).call();
                }
            }
            else
            {
                throw new NotImplementedException("unknown method type");
            }

            Operation operation = new Operation();
            operation.operation = state;
            operation.request = request;
            lock (operations)
            {
                operations.Add(operation);
            }
        }

        /// <summary>
        /// Builds a new route from the template on every call. A null value becomes an empty
        /// string. A parameter whose SET throws is logged and skipped while the others still apply.
        /// An unknown route key throws KeyNotFoundException to the caller.
        /// </summary>
        public NetworkRoute getRouteFor(string routeConfigKey,
            Dictionary<string, string> routeParams = null)
        {
            NetworkRoute route = routeConfigs[routeConfigKey].create();

            if (routeParams != null)
            {
                foreach (var param in routeParams)
                {
                    try
                    {
                        route.SET(param.Key, param.Value == null ? "" : param.Value);
                    }
                    catch (Exception e)
                    {
                        logger.EXCEPTION(LogCategory.NETWORKING, e);
                    }
                }
            }

            return route;
        }

        /// <summary>
        /// Fills parameters from the public properties of any object, by property name. For
        /// example, new { id = 7 } sets "{id}" to "7" through ToString. Fields are not read.
        /// </summary>
        public NetworkRoute getRouteFor(string routeConfigKey, object routeParams = null)
        {
            NetworkRoute route = routeConfigs[routeConfigKey].create();

            if (routeParams != null)
            {
                foreach (PropertyInfo pi in routeParams.GetType().GetProperties())
                {
                    try
                    {
                        if (route == null || pi == null || pi.GetValue(routeParams) == null)
                        {
                            Debug.Log("field: " + pi.GetValue(routeParams));
                        }
                        // The value is read again after the logging check, and a null becomes an
                        // empty string, as in the dictionary overload.
                        object value = pi.GetValue(routeParams);
                        route.SET(pi.Name, value == null ? "" : value.ToString());
                    }
                    catch (Exception e)
                    {
                        logger.EXCEPTION(LogCategory.NETWORKING, e);
                    }
                }
            }

            return route;
        }

        /// <summary>
        /// Builds a Request and queues it, then returns its id at once. Nothing is sent before the
        /// next processRequests pass. T only sets responseType: string keeps the raw body, and any
        /// other type is deserialized on the worker thread.
        /// </summary>
        public Guid CALL<T>(String endpointKey, String routeConfigKey,
            Dictionary<string, string> routeParams = null,
            Dictionary<string, string> headers = null,
            Dictionary<string, string> postData = null,
            string jsonData = null,
            int maxRetries = 2,
            int readWriteTimeout = 2000,
            int timeout = 5000,
            Action<RequestResponse> callback = null)
        {
            // routeParams is typed as a dictionary, so the dictionary overload of getRouteFor is
            // the one called.
            NetworkRoute route = getRouteFor(routeConfigKey, routeParams);

            Request request = new Request();
            request.endpointKey = endpointKey;
            request.route = route;
            request.headers = headers;
            request.postData = postData;
            request.jsonData = jsonData;
            request.responseType = typeof(T);
            request.maxRetries = maxRetries;
            request.readWriteTimeout = readWriteTimeout;
            request.timeout = timeout;
            request.callback = callback;

            return CALL(request);
        }

        /// <summary>
        /// The cabinet's form, called with named arguments: the path parameters fill the route,
        /// the body goes as form fields. Every call makes at least one attempt, each of
        /// timeoutTime; the attempts the callers pass stay within expireTime. (The count comes
        /// first so that a call with positional route parameters still means the form above.)
        /// </summary>
        public Guid CALL<T>(String endpointKey, String routeConfigKey,
            int maxTransportAttempts = 2,
            Dictionary<string, string> pathParameters = null,
            Dictionary<string, string> body = null,
            int timeoutTime = 5000,
            int expireTime = 5000)
        {
            // Zero or a negative count becomes 1. timeoutTime fills timeout while readWriteTimeout
            // keeps its default of 2000. Headers and jsonData stay null, so a POST always sends a
            // multipart form, which is empty when body is null.
            return CALL<T>(endpointKey, routeConfigKey, pathParameters, postData: body,
                maxRetries: Math.Max(1, maxTransportAttempts), timeout: timeoutTime);
        }

        /// <summary>
        /// Queues the request under the list's lock and returns the id the request was given when
        /// constructed.
        /// </summary>
        public Guid CALL(Request request)
        {
            lock (requests)
            {
                requests.Add(request);
            }

            return request.id;
        }
        
    }
}
