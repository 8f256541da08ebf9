/*
 * Runs blocking HTTP GET and POST requests with HttpWebRequest and packs the outcome into a
 * NetResult: HTTP status, network status, body text and timings. Exceptions from building or
 * sending a request are caught and turned into networkStatus values, so callers test the result
 * fields rather than catching errors. Every call adds its total duration to a shared ring of the
 * last 1000 timings, which getResultsAndClearBuffer takes out and empties under the same lock.
 * configureDefaults sets process-wide ServicePointManager options, and createRequest repeats them
 * on each request's service point.
 */
namespace com.telbeno.common.network {
    using com.telbeno.utils.data_structures;
    using Newtonsoft.Json;
    using System;
    using System.Collections.Generic;
    using System.Collections.Specialized;
    using System.Diagnostics;
    using System.IO;
    using System.Linq;
    using System.Net;
    using System.Net.Http;
    using System.Text;
    using System.Threading;
    public class StableNetwork {

        private static int connectionLimit = 20;

        private static CircularBuffer<TimeSpan> networkTiming = new CircularBuffer<TimeSpan>(1000);

        /// <summary>
        /// Guards networkTiming, which requests on any thread add to.
        /// </summary>
        private static string lockObj = "";

        private static bool initialized = false;
        public static void configureDefaults() {

            // Both settings are process-wide and apply to every request created afterwards.
            ServicePointManager.Expect100Continue = false;

            ServicePointManager.DefaultConnectionLimit = connectionLimit;
          
            if(!initialized) {
                initialized = true;
            }
            
        }

        /// <summary>
        /// Both timeouts are in milliseconds: timeout bounds getting the response or request
        /// stream, readwritetimeout bounds each read or write on them. Header names that
        /// WebHeaderCollection reserves, such as Content-Type, make Add throw, and the callers
        /// record that as UnknownError.
        /// </summary>
        private static HttpWebRequest createRequest(string url, Dictionary<string,string> headers, int readwritetimeout, int timeout = 100000) {
            HttpWebRequest request = WebRequest.Create(url) as HttpWebRequest;
            request.ServicePoint.ConnectionLimit = connectionLimit;
            request.ServicePoint.Expect100Continue = false;

            // Each connection is closed after its request, while TCP keep-alive probes start after
            // 1 s idle and repeat every 1 s.
            request.KeepAlive = false;
            request.ServicePoint.SetTcpKeepAlive(true, 1000, 1000);
            request.ReadWriteTimeout = readwritetimeout;
            request.Timeout = timeout;
            if(headers != null) {
                foreach(string key in headers.Keys) {
                    request.Headers.Add(key,headers[key]);
                }
            }
            return request;
        }

        /* Returns NetResult which contains all necessary data attributes. */
        public static NetResult httpGet(string url, Dictionary<string, string> headers, int readwritetimeout = 5000, int timeout = 100000) {
            NetResult result = new NetResult();
            result.startTime = DateTime.Now;
            Stopwatch sw = new Stopwatch();
            sw.Start();
            HttpWebResponse successResponse = null;
            result.connectionDuration = sw.Elapsed;
            try {
                HttpWebRequest request = createRequest(url, headers, readwritetimeout, timeout);
                // GetResponse throws a WebException for error status codes, so non-success
                // statuses are read in the catch below.
                successResponse = request.GetResponse() as HttpWebResponse;
                // The response kept here is closed by the finally block before the result is
                // returned.
                result.webResponse = successResponse;
                result.httpStatus = successResponse.StatusCode;
                using (Stream stream = successResponse.GetResponseStream())
                using (StreamReader sr = new StreamReader(stream)) {
                    result.data = sr.ReadToEnd();
                }
            } catch (WebException webException) {
                // Response is null when the request never got an HTTP reply, such as a timeout or
                // name failure; then only networkStatus is set.
                HttpWebResponse failureResponse = webException.Response as HttpWebResponse;
                if (failureResponse != null)
                    result.httpStatus = failureResponse.StatusCode;
                result.networkStatus = webException.Status;
                if (failureResponse != null)
                    failureResponse.Close();
            }
            catch (Exception ) {
                result.networkStatus = WebExceptionStatus.UnknownError;
            } finally {
                if (successResponse != null)
                    successResponse.Close();
            }
            result.totalDuration = sw.Elapsed;
            sw.Stop();
            result.isDone = true;
            addTimingResult(result.totalDuration);
            return result;
        }

        public static NetResult httpPostString(string url, Dictionary<string, string> headers, string contentType, string data, int readwritetimeout = 5000, int timeout = 100000) {
            NetResult result = new NetResult();
            result.startTime = DateTime.Now;
            Stopwatch sw = new Stopwatch();
            sw.Start();
            HttpWebResponse successResponse = null;
            // Starts as UnknownError and becomes Success only once the whole body has been read,
            // so a failure at any earlier step leaves a failure status.
            result.networkStatus = WebExceptionStatus.UnknownError;
            result.connectionDuration = sw.Elapsed;
            try {
                HttpWebRequest request = createRequest(url, headers, readwritetimeout, timeout);
                request.Method = "POST";
                request.ContentType = contentType;
                // StreamWriter encodes as UTF-8 without a byte order mark; disposing it closes the
                // request stream, which must happen before GetResponse.
                using (StreamWriter writer = new StreamWriter(request.GetRequestStream())) {
                    writer.Write(data);
                }
                successResponse = request.GetResponse() as HttpWebResponse;
                result.webResponse = successResponse;
                result.httpStatus = successResponse.StatusCode;
                using (Stream stream = successResponse.GetResponseStream())
                using (StreamReader sr = new StreamReader(stream)) {
                    result.data = sr.ReadToEnd();
                }
                result.networkStatus = WebExceptionStatus.Success;
            } catch (WebException webException) {
                HttpWebResponse failureResponse = webException.Response as HttpWebResponse;
                if (failureResponse != null)
                    result.httpStatus = failureResponse.StatusCode;                
                result.networkStatus = webException.Status;
                if (failureResponse != null)
                    failureResponse.Close();
            } catch (Exception) {
                result.networkStatus = WebExceptionStatus.UnknownError;
            } finally {
                if (successResponse != null)
                    successResponse.Close();
            }
            result.totalDuration = sw.Elapsed;
            sw.Stop(); 
            result.isDone = true;
            addTimingResult(result.totalDuration);
            return result;
        }

        public static NetResult httpPostMultipart(string url, Dictionary<string, string> headers, NameValueCollection values, NameValueCollection files = null, int readwritetimeout = 5000, int timeout = 100000) {
            NetResult result = new NetResult();
            result.startTime = DateTime.Now;
            Stopwatch sw = new Stopwatch();
            sw.Start();
            // The boundary comes from the current tick count in hex; the body it marks must not
            // contain it.
            string boundary = "----------------------------" + DateTime.Now.Ticks.ToString("x");
            // Every part starts with CRLF--boundary CRLF, so the body begins with a blank line
            // before the first boundary, and the trailer adds the closing "--".
            byte[] boundarybytes = Encoding.UTF8.GetBytes("\r\n--" + boundary + "\r\n");
            byte[] trailer = Encoding.UTF8.GetBytes("\r\n--" + boundary + "--\r\n");
            HttpWebResponse successResponse = null;
            result.networkStatus = WebExceptionStatus.UnknownError;
            result.connectionDuration = sw.Elapsed;
            try {
                HttpWebRequest request = createRequest(url, headers, readwritetimeout, timeout);
                request.Method = "POST";
                request.ContentType = "multipart/form-data; boundary=" + boundary;

                using (Stream rs = request.GetRequestStream()) {

                    // Text fields come first and then files; a NameValueCollection key with
                    // several values yields them joined by commas. values must not be null, or the
                    // loop throws and the result is UnknownError.
                    foreach (string key in values.Keys) {
                        byte[] formiteminput = Encoding.UTF8.GetBytes(string.Format("Content-Disposition: form-data; name=\"{0}\";\r\n\r\n{1}", key, values[key]));
                        rs.Write(boundarybytes, 0, boundarybytes.Length);
                        rs.Write(formiteminput, 0, formiteminput.Length);
                    }

                    if (files != null) {
                        foreach (string key in files.Keys) {
                            // Paths that do not exist are skipped with no part and no error; the
                            // path is sent as given as the filename.
                            if (File.Exists(files[key])) {
                                int bytesRead = 0;
                                byte[] buffer = new byte[2048];
                                byte[] headerbytes = Encoding.UTF8.GetBytes(string.Format("Content-Disposition: form-data; name=\"{0}\"; filename=\"{1}\"\r\nContent-Type: application/octet-stream\r\n\r\n", key, files[key]));
                                rs.Write(boundarybytes, 0, boundarybytes.Length);
                                rs.Write(headerbytes, 0, headerbytes.Length);
                                using (FileStream fileStream = new FileStream(files[key], FileMode.Open, FileAccess.Read)) {
                                    // Copies the file in 2048-byte chunks, so large files are
                                    // never loaded whole into memory.
                                    while ((bytesRead = fileStream.Read(buffer, 0, buffer.Length)) != 0) {
                                        rs.Write(buffer, 0, bytesRead);
                                    }
                                    fileStream.Close();
                                }
                            }
                        }
                    }
                    rs.Write(trailer, 0, trailer.Length);
                }

                successResponse = request.GetResponse() as HttpWebResponse;
                
                result.httpStatus = successResponse.StatusCode;
                result.webResponse = successResponse;
                using (Stream stream = successResponse.GetResponseStream())
                using (StreamReader sr = new StreamReader(stream)) {
                    result.data = sr.ReadToEnd();
                }
                result.networkStatus = WebExceptionStatus.Success;
            } catch (WebException webException) {
                HttpWebResponse failureResponse = webException.Response as HttpWebResponse;
                if (failureResponse != null)
                    result.httpStatus = failureResponse.StatusCode;
                result.networkStatus = webException.Status;
                if (failureResponse != null)
                    failureResponse.Close();
            } catch (Exception) {
                result.networkStatus = WebExceptionStatus.UnknownError;
            } finally {
                if (successResponse != null)
                    successResponse.Close();
            }
            result.totalDuration = sw.Elapsed;
            sw.Stop();
          
            result.isDone = true;
            addTimingResult(result.totalDuration);
            return result;
        }

        private static void addTimingResult(TimeSpan span) {
            lock (lockObj) {
                networkTiming.addItem(span);
            }
        }

        /// <summary>
        /// Copies and clears within one lock, so a timing added at the same moment is neither lost
        /// nor returned twice.
        /// </summary>
        public static TimeSpan[] getResultsAndClearBuffer() {
            TimeSpan[] results = null;
            lock (lockObj) {
                results = networkTiming.getItems().ToArray();
                networkTiming.clear();
            }
            return results;
        }
    }

}
