/*
 * Runs one HTTP request on a background thread with retries and passes the resulting NetResult to
 * registered callbacks. Callers build it, usually through StableNetworkManager, then add headers
 * and callbacks, then start it with call() or callAndWaitForEnd(). Headers and callbacks should be
 * set before starting, because the worker thread reads them while it runs. A ManualResetEvent
 * tells a waiting caller the work is finished, and abortFlag stops retries and suppresses
 * callbacks.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Net.Http;
using System.Threading;

namespace com.telbeno.common.network
{
    
    public class NetworkRequestState
    {
        private static readonly log.ILog logger = log.LoggerFactory.getLogger(typeof(NetworkRequestState));
        
        /// <summary>
        /// Private marker, thrown inside threadJob to leave the retry loop once abort() has been
        /// requested.
        /// </summary>
        private class AbortException : Exception
        {
        }
        
        public readonly string url;
        public readonly int readwritetimeout;
        public readonly int maxRetries;
        public readonly int timeout;
        public HttpMethod method;
        
        public string jsonPostData;
        
        /// <summary>
        /// Signalled once by threadJob, before callbacks run. A waiting caller may therefore resume
        /// while callbacks are still running on the worker thread.
        /// </summary>
        private ManualResetEvent evt = new ManualResetEvent(false);
        public NetResult result;

        public NameValueCollection values;
        public NameValueCollection files;
        public Dictionary<string,string> headers;

        public List<Action<NetResult>> callbacks;


        private bool abortFlag = false;


        public NetworkRequestState(HttpMethod method, string url, string jsonPostData = null, NameValueCollection values = null,
                                   NameValueCollection files = null, int readwritetimeout = 3000, int maxRetries = 3, int timeout = 100000)
        {
            this.timeout = timeout;
            this.url = url;
            this.readwritetimeout = readwritetimeout;
            this.maxRetries = maxRetries;
            this.method = method;
            this.jsonPostData = jsonPostData;
            this.values = values;
            this.files = files;
        }

        public NetworkRequestState call()
        {
            // A background thread, so a pending request does not keep the process alive at exit.
            var t = new Thread(threadJob);
            t.IsBackground = true;
            t.Start();
            return this;
        }

        public NetworkRequestState withHeaders(Dictionary<string,string> headers)
        {
            this.headers = headers;
            return this;
        }

        public NetworkRequestState then(Action<NetResult> callback)
        {
            if (callbacks == null)
            {
                callbacks = new List<Action<NetResult>>();
            }

            callbacks.Add(callback);
            return this;
        }

        public void threadJob()
        {
            try
            {
                result = null;
                // With maxRetries 3 the attempts are i = 0, 1, 2. A result with isNetworkOK breaks
                // out early; otherwise, after the third failure, result holds the last attempt
                // with retries set to 2. With maxRetries 0 no call is made and result stays null.
                for (int i = 0; i < maxRetries; i++)
                {
                    if (method == HttpMethod.Get)
                    {
                        result = StableNetwork.httpGet(url, headers, readwritetimeout, timeout);
                    }
                    else if (method == HttpMethod.Post)
                    {
                        // JSON data wins when both it and form values are given. If neither is
                        // set, no call is made on this path.
                        if (jsonPostData != null)
                            result = StableNetwork.httpPostString(url,headers, "application/json", jsonPostData, readwritetimeout, timeout);
                        else if(values != null)
                            result= StableNetwork.httpPostMultipart(url, headers, values, files, readwritetimeout, timeout);
                    }
                    else
                    {
                        throw new NotSupportedException("Method not supported");
                    }

                    result.retries = i;
                    
                    // Checked only after an attempt returns, so abort() does not cut a running
                    // call short. It prevents further retries and the callbacks.
                    if(abortFlag)
                        throw new AbortException();
                    
                    if (result.isNetworkOK)
                    {
                        break;
                    }
                    
                    // Reached for every status other than Success or a 401 ProtocolError, so HTTP
                    // errors such as 500 are retried as well.
                    logger.error($"[STABLENETWORK] Failed call, attempt {i}: {url}");
                    
                    
                }
            }
            catch (AbortException)
            {
                logger.debug("aborted " + url);
            }
            catch (Exception)
            {
                logger.error("[STABLENETWORK] FAILED NETWORK CALL " + url);
            }

            evt.Set();

            
            //no callbacks if aborted
            if (!abortFlag && callbacks != null)
            {
                foreach (var callback in callbacks)
                {
                    // Every callback receives the same result object, which is null if no attempt
                    // completed.
                    callback?.Invoke(result);
                }
            }
        }

        public void abort()
        {
            abortFlag = true;
        }

        public NetworkRequestState callAndWaitForEnd()
        {
            this.call();
            // Blocks until threadJob signals. The event is disposed right after, so it cannot be
            // waited on again.
            evt.WaitOne();
            evt.Dispose();
            return this;
        }
    }
}
