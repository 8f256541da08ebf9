/*
 * Performs blocking HTTP GET, string POST and multipart POST calls with HttpWebRequest and returns
 * each outcome as a NetResult instead of throwing. All three build their request through
 * createRequest, which applies the connection limit, read/write timeout and headers. Each call is
 * timed with a Stopwatch. A WebException's status, plus the HTTP status from its response when
 * there is one, is copied into the result. configureDefaults changes process-wide
 * ServicePointManager settings and is called from the StableNetworkManager constructor.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Text;

namespace com.telbeno.common.network
{
    public class StableNetwork
    {
        /// <summary>
        /// Caps concurrent connections per host. It is used both as the global default and on each
        /// request's own service point.
        /// </summary>
        private static int connectionLimit = 20;

        /// <summary>
        /// ServicePointManager defaults apply to service points created after this call, which is
        /// why createRequest also sets both values on each request.
        /// </summary>
        public static void configureDefaults()
        {
            ServicePointManager.Expect100Continue = false;
            //large send requests does not have to wait 100reponse.
            ServicePointManager.DefaultConnectionLimit = connectionLimit;
        }


        private static HttpWebRequest createRequest(string url, Dictionary<string,string> headers, int readwritetimeout)
        {
            // The as-cast yields null for a non-HTTP URL. The next line then throws, and the
            // callers record that as UnknownError.
            var request = WebRequest.Create(url) as HttpWebRequest;
            request.ServicePoint.ConnectionLimit = connectionLimit;
            request.ServicePoint.Expect100Continue = false;
            // ReadWriteTimeout bounds each stream read or write, in milliseconds. request.Timeout
            // is not set here, so the framework default applies.
            request.ReadWriteTimeout = readwritetimeout;
            
            if (headers != null)
            {
                foreach (string key in headers.Keys)
                {
                    // Headers.Add throws for restricted headers such as Content-Type. The callers'
                    // general catch turns that into UnknownError.
                    request.Headers.Add(key, headers[key]);
                }
            }
            
            
            return request;
        }

        //--------------------------------------------------------------------------------
        // GET

        public static NetResult httpGet(string url,
                                        Dictionary<string,string> headers, int readwritetimeout = 3000)
        {
            // No networkStatus is set up front. The enum default is Success, so a call that
            // returns normally reports Success without an explicit assignment.
            var result = new NetResult();

            result.startTime = DateTime.Now;

            Stopwatch stopwatch = new Stopwatch();
            stopwatch.Start();


            HttpWebResponse response = null;
            // Taken before any connection is opened, so connectionDuration is close to zero.
            result.connectionDuration = stopwatch.Elapsed;
            try
            {
                
                HttpWebRequest request = createRequest(url, headers, readwritetimeout);

                // GetResponse throws WebException for error statuses as well as transport
                // failures, so only successful responses reach the next line.
                response = request.GetResponse() as HttpWebResponse;
                result.httpStatus = response.StatusCode;

                using (Stream stream = response.GetResponseStream())
                {
                    // The reader is not disposed on its own; the using block closes the underlying
                    // response stream.
                    StreamReader srd = new StreamReader(stream);
                    result.data = srd.ReadToEnd();
                }
            }
            catch (WebException e)
            {
                //could end on a network error or 401.
                var tempResponse = e.Response as HttpWebResponse;
                // On a ProtocolError the response carries the HTTP status: a 401 sets httpStatus
                // to Unauthorized with networkStatus ProtocolError, which NetResult treats as
                // network OK. Timeouts and name-resolution failures come with no response, so
                // httpStatus stays 0. In every error case data stays null.
                if (tempResponse != null)
                {
                    result.httpStatus = tempResponse.StatusCode;
                    tempResponse.Close();
                }

                result.networkStatus = e.Status;
            }
            
            catch (Exception)
            {
                // Any other exception, such as a malformed URL or a restricted header, becomes
                // UnknownError with no HTTP status.
                result.networkStatus = WebExceptionStatus.UnknownError;
            }
            finally
            {
                // Closes the success response. An error response was already closed in the
                // WebException handler.
                if (response != null)
                    response.Close();
            }


            // Covers the connection, the send and reading the full body.
            result.totalDuration = stopwatch.Elapsed;

            stopwatch.Stop();
            result.isDone = true;
            return result;
        }

        //--------------------------------------------------------------------------------
        // POST
        //---------------------------------

        public static NetResult httpPostString(string url, Dictionary<string,string> headers, string contentType, string data, int readwritetimeout = 3000)
        {
            var result = new NetResult();

            result.startTime = DateTime.Now;

            Stopwatch stopwatch = new Stopwatch();
            stopwatch.Start();

            // Stays UnknownError unless the body is fully read, or a catch sets a more specific
            // status.
            result.networkStatus = WebExceptionStatus.UnknownError;
            
            HttpWebResponse response = null;
            result.connectionDuration = stopwatch.Elapsed;
            
            try
            {
                HttpWebRequest request = createRequest(url, headers, readwritetimeout);
                request.Method = "POST";
                request.ContentType = contentType;

                // StreamWriter encodes as UTF-8 without a BOM. Disposing it closes the request
                // stream before the response is requested.
                using (StreamWriter writer = new StreamWriter(request.GetRequestStream()))
                {
                    writer.Write(data);
                }


                response = request.GetResponse() as HttpWebResponse;
                result.httpStatus = response.StatusCode;

                using (Stream stream = response.GetResponseStream())
                {
                    StreamReader srd = new StreamReader(stream);
                    result.data = srd.ReadToEnd();
                }


                result.networkStatus = WebExceptionStatus.Success;
            }
            catch (WebException e)
            {
                //could end on a network error or 401.
                var tempResponse = e.Response as HttpWebResponse;
                if (tempResponse != null)
                {
                    result.httpStatus = tempResponse.StatusCode;
                    tempResponse.Close();
                }

                result.networkStatus = e.Status;
            }
            
            catch (Exception)
            {
                result.networkStatus = WebExceptionStatus.UnknownError;
            }
            finally
            {
                if (response != null)
                    response.Close();
            }


            result.totalDuration = stopwatch.Elapsed;

            stopwatch.Stop();
            result.isDone = true;
            return result;
        }

        //---------------------------------
        public static NetResult httpPostMultipart(string url, Dictionary<string,string> headers, NameValueCollection values, NameValueCollection files = null,
                                 int readwritetimeout = 3000)
        {
            var result = new NetResult();

            result.startTime = DateTime.Now;

            Stopwatch stopwatch = new Stopwatch();
            stopwatch.Start();

            // The hex tick count makes a boundary unlikely to appear inside the part contents.
            string boundary = "----------------------------" + DateTime.Now.Ticks.ToString("x");
            // Each part is preceded by CRLF, two dashes, the boundary and CRLF. The body therefore
            // opens with an empty line before the first delimiter, which multipart treats as
            // preamble. The closing delimiter adds the trailing two dashes.
            byte[] initialBoundaryBytes = Encoding.UTF8.GetBytes("\r\n--" + boundary + "\r\n");
            byte[] finalBoundaryBytes = Encoding.UTF8.GetBytes("\r\n--" + boundary + "--\r\n");


            HttpWebResponse response = null;
            result.networkStatus = WebExceptionStatus.UnknownError;
            result.connectionDuration = stopwatch.Elapsed;
            try
            {
                HttpWebRequest request = createRequest(url, headers, readwritetimeout);
                request.Method = "POST";
                request.ContentType = "multipart/form-data; boundary=" + boundary;

                using (Stream requestStream = request.GetRequestStream())
                {
                    // values must be non-null here. A null collection throws, and the call is
                    // reported as UnknownError.
                    foreach (string key in values.Keys)
                    {
                        // Text parts carry only a Content-Disposition header. The value is written
                        // raw, and the next delimiter's leading CRLF ends it.
                        byte[] formItemBytes = Encoding.UTF8.GetBytes(string.Format("Content-Disposition: form-data; name=\"{0}\";\r\n\r\n{1}", key, values[key]));

                        requestStream.Write(initialBoundaryBytes, 0, initialBoundaryBytes.Length);
                        requestStream.Write(formItemBytes, 0, formItemBytes.Length);
                    }


                    if (files != null)
                    {
                        foreach (string key in files.Keys)
                        {
                            // Paths that don't exist are skipped silently, and the request still
                            // goes out without that part.
                            if (File.Exists(files[key]))
                            {
                                int bytesRead = 0;
                                byte[] buffer = new byte[2048];

                                // filename is the full path taken from the collection. Every file
                                // part is labelled application/octet-stream.
                                byte[] formItemBytes = Encoding.UTF8.GetBytes(string.Format("Content-Disposition: form-data; name=\"{0}\"; filename=\"{1}\"\r\nContent-Type: application/octet-stream\r\n\r\n", key, files[key]));

                                requestStream.Write(initialBoundaryBytes, 0, initialBoundaryBytes.Length);
                                requestStream.Write(formItemBytes, 0, formItemBytes.Length);

                                using (FileStream fileStream = new FileStream(files[key], FileMode.Open, FileAccess.Read))
                                {
                                    // Copies in 2 KB chunks, so a file is never held in memory
                                    // whole.
                                    while ((bytesRead = fileStream.Read(buffer, 0, buffer.Length)) != 0)
                                    {
                                        requestStream.Write(buffer, 0, bytesRead);
                                    }
                                    fileStream.Close();
                                }
                            }
                        }
                    }


                    // Written after all parts to close the multipart body. The using then closes
                    // the request stream before GetResponse.
                    requestStream.Write(finalBoundaryBytes, 0, finalBoundaryBytes.Length);
                }


                response = request.GetResponse() as HttpWebResponse;
                result.httpStatus = response.StatusCode;

                using (Stream stream = response.GetResponseStream())
                {
                    StreamReader srd = new StreamReader(stream);
                    result.data = srd.ReadToEnd();
                }
                
                result.networkStatus = WebExceptionStatus.Success;
            }
            catch (WebException e)
            {
                //could end on a network error or 401.
                var tempResponse = e.Response as HttpWebResponse;
                if (tempResponse != null)
                {
                    result.httpStatus = tempResponse.StatusCode;
                    tempResponse.Close();
                }

                result.networkStatus = e.Status;
            }
            catch (Exception)
            {
                result.networkStatus = WebExceptionStatus.UnknownError;
            }
            finally 
            {
                if (response != null)
                    response.Close();
            }

            result.totalDuration = stopwatch.Elapsed;
            stopwatch.Stop();
            result.isDone = true;
            return result;
        }
    }
}
