/*
 * Wraps HttpWebRequest and WebClient so that each call hands back a string instead of throwing on
 * an HTTP error. MakeRequest builds a request from the four properties and returns the response
 * body. It writes PostData as a UTF-8 body only for non-GET verbs. HttpUploadFile writes one
 * multipart part by hand, and GetFile reports its outcome as a small JSON object. The properties
 * are shared state read at each request, so set them before calling MakeRequest.
 */
using System;
using System.IO;
using System.Net;
using System.Text;
using System.Windows.Forms;
using Newtonsoft.Json;
using PelroNor;

namespace HttpUtils
{
    /// <summary>
    /// Sends one HTTP request to EndPoint. A failed request gives the error's message instead of
    /// an answer (for example "The remote server returned an error: (404) Not Found."), which the
    /// callers test for.
    /// </summary>
    public class RestClient
    {
        public string EndPoint { get; set; }
        public HttpVerb Method { get; set; }
        public string ContentType { get; set; }
        public string PostData { get; set; }

        /// <summary>
        /// Chains to the other constructor with an empty endpoint, so EndPoint has to be set before
        /// any request.
        /// </summary>
        public RestClient() : this("")
        {
        }

        public RestClient(string endpoint)
        {
            EndPoint = endpoint;
            // Defaults to a GET with no body; callers change Method, ContentType and PostData for
            // other requests.
            Method = HttpVerb.GET;
            ContentType = "text/xml";
            PostData = "";
        }

        /// <summary>
        /// Requests EndPoint itself; the caller logs the request and answer to txtBox.
        /// </summary>
        public string MakeRequest(TextBox txtBox)
        {
            return MakeRequest("");
        }

        public string MakeRequest(string query)
        {
            try
            {
                // The query is appended to EndPoint as it stands, so it must carry its own
                // separator: EndPoint "base/" with query "poll" asks for "base/poll".
                HttpWebRequest request = (HttpWebRequest)WebRequest.Create(EndPoint + query);
                request.Method = Method.ToString();
                // Stays 0 unless a body is written below, so a POST with empty PostData sends an
                // empty body.
                request.ContentLength = 0;
                request.ContentType = ContentType;
                // A GET never carries a body, even when PostData is set.
                if (!string.IsNullOrEmpty(PostData) && Method != HttpVerb.GET)
                {
                    byte[] bytes = Encoding.UTF8.GetBytes(PostData);
                    // The length is the byte count of the UTF-8 encoding, not the character count:
                    // "é" is one character but two bytes.
                    request.ContentLength = bytes.Length;
                    using (Stream stream = request.GetRequestStream())
                        stream.Write(bytes, 0, bytes.Length);
                }
                // A non-success status makes GetResponse throw WebException, which is handled
                // below.
                using (WebResponse response = request.GetResponse())
                using (StreamReader reader = new StreamReader(response.GetResponseStream()))
                    return reader.ReadToEnd();
            }
            catch (WebException ex)
            {
                // Closing the error response frees its connection; only WebException is caught
                // here, so other exceptions reach the caller.
                ex.Response?.Close();
                // The message takes the place of the body, so callers tell failure from success
                // only by the returned text.
                return ex.Message;
            }
        }

        /// <summary>
        /// Downloads url to filePath. Returns JSON: status "ok", or "error" with the reason in message.
        /// </summary>
        public string GetFile(string url, string filePath)
        {
            try
            {
                using (WebClient client = new WebClient())
                    client.DownloadFile(url, filePath);
                // On success the message field carries the path the file was saved to.
                return JsonConvert.SerializeObject(new { status = "ok", message = filePath });
            }
            catch (Exception ex)
            {
                // Any exception, including a file-system error writing filePath, becomes status
                // "error".
                return JsonConvert.SerializeObject(new { status = "error", message = ex.Message });
            }
        }

        /// <summary>
        /// Posts the file as a multipart/form-data part named paramName and returns the answer.
        /// </summary>
        public string HttpUploadFile(string url, string fileName, string filePath, string paramName, string contentType)
        {
            // Hex of the current clock ticks after 27 dashes, so the boundary varies from call to
            // call.
            string boundary = "---------------------------" + DateTime.Now.Ticks.ToString("x");
            try
            {
                HttpWebRequest request = (HttpWebRequest)WebRequest.Create(url);
                request.Method = "POST";
                request.ContentType = "multipart/form-data; boundary=" + boundary;
                using (Stream stream = request.GetRequestStream())
                {
                    // Delimiter line "--" plus boundary, the part headers, then a blank line; the
                    // file bytes follow directly.
                    byte[] header = Encoding.UTF8.GetBytes(string.Format("--{0}\r\nContent-Disposition: form-data; name=\"{1}\"; filename=\"{2}\"\r\nContent-Type: {3}\r\n\r\n", boundary, paramName, fileName, contentType));
                    stream.Write(header, 0, header.Length);
                    using (FileStream file = File.OpenRead(filePath))
                        file.CopyTo(stream);
                    // The leading CRLF ends the file part, and the trailing "--" after the
                    // boundary closes the multipart body.
                    byte[] trailer = Encoding.UTF8.GetBytes("\r\n--" + boundary + "--\r\n");
                    stream.Write(trailer, 0, trailer.Length);
                }
                using (WebResponse response = request.GetResponse())
                using (StreamReader reader = new StreamReader(response.GetResponseStream()))
                    return reader.ReadToEnd();
            }
            catch (WebException ex)
            {
                ex.Response?.Close();
                return ex.Message;
            }
        }
    }
}
