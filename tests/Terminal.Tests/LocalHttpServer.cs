/*
 * Runs an HTTP server on the loopback address for tests. A free port is found by briefly binding a
 * TCP listener to port 0. One background thread then takes requests one at a time. For each
 * request it reads the body, records "METHOD path body" under a lock, and writes back the status
 * and text returned by the test's handler. Dispose closes the listener, which makes the serving
 * loop end.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace Terminal.Tests
{
    /// <summary>
    /// An HTTP server on 127.0.0.1 and a free port, answering each request with what the test's
    /// handler returns and keeping what it was sent.
    /// </summary>
    public sealed class LocalHttpServer : IDisposable
    {
        /// <summary>
        /// Ends with "/", as HttpListener requires for its prefixes.
        /// </summary>
        public readonly string Url;
        /// <summary>
        /// Written by the serving thread, so it is read under a lock on the list itself, as
        /// RequestCount does.
        /// </summary>
        public readonly List<string> Requests = new List<string>();
        private readonly HttpListener listener = new HttpListener();
        /// <summary>
        /// Takes the request and its body text and returns the status code and the response body.
        /// </summary>
        private readonly Func<HttpListenerRequest, string, Tuple<int, string>> handler;

        public LocalHttpServer(Func<HttpListenerRequest, string, Tuple<int, string>> handler)
        {
            this.handler = handler;
            // Port 0 asks the OS for a free port, which is read back and then released for the
            // HttpListener to bind.
            TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            Url = "http://127.0.0.1:" + port + "/";
            listener.Prefixes.Add(Url);
            listener.Start();
            // A background thread does not keep the process alive once the tests finish.
            new Thread(Serve) { IsBackground = true }.Start();
        }

        private void Serve()
        {
            while (listener.IsListening)
            {
                HttpListenerContext context;
                try
                {
                    // GetContext throws once Dispose has closed the listener, and the catch then
                    // ends the thread.
                    context = listener.GetContext();
                }
                catch (Exception)
                {
                    return;
                }
                // The body is read to the end before the handler runs, so the handler receives it
                // as a string.
                string body = new StreamReader(context.Request.InputStream).ReadToEnd();
                lock (Requests)
                    Requests.Add(context.Request.HttpMethod + " " + context.Request.Url.AbsolutePath + " " + body);
                Tuple<int, string> answer = handler(context.Request, body);
                byte[] bytes = Encoding.UTF8.GetBytes(answer.Item2);
                context.Response.StatusCode = answer.Item1;
                // The length is the UTF-8 byte count, not the string length; for example "é" is
                // one character but two bytes.
                context.Response.ContentLength64 = bytes.Length;
                context.Response.OutputStream.Write(bytes, 0, bytes.Length);
                context.Response.Close();
            }
        }

        public int RequestCount
        {
            get
            {
                lock (Requests)
                    return Requests.Count;
            }
        }

        public void Dispose()
        {
            listener.Close();
        }
    }
}
