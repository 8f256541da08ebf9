// Stands in for the servers the terminal and the game agent call (site director, manufacturer and distribution servers).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Threading;
using Newtonsoft.Json;

namespace StandInServer
{
    /// <summary>One request as a route sees it.</summary>
    public class Call
    {
        public HttpListenerRequest Request;
        /// <summary>The path after the route's prefix.</summary>
        public string Rest;
        public string Body;
    }

    public class Reply
    {
        public int Status = 200;
        public string ContentType = "application/json";
        public byte[] Body = new byte[0];

        public static Reply Json(object value)
        {
            return new Reply { Body = Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(value)) };
        }

        public static Reply Bytes(byte[] body)
        {
            return new Reply { ContentType = "application/octet-stream", Body = body };
        }

        public static Reply Error(int status)
        {
            return new Reply { Status = status, ContentType = "text/plain" };
        }
    }

    /// <summary>
    /// Serves HTTP on 127.0.0.1:Port and HTTPS on localhost:SslPort (Port + 1). Each request goes to
    /// the route with the longest matching path prefix; routes keep their state in memory. Start it
    /// in-process with new Server(port).Start(), add routes with Route (see AgentRoutes).
    /// </summary>
    public class Server : IDisposable
    {
        public const string Host = "127.0.0.1";
        /// <summary>
        /// The name clients use for the HTTPS port: Mono's TLS client checks the certificate
        /// against a host name, not an IP address.
        /// </summary>
        public const string SslHost = "localhost";
        public readonly int Port;
        public readonly int SslPort;
        /// <summary>The self-signed certificate of the HTTPS port.</summary>
        public X509Certificate2 Certificate { get; private set; }

        private readonly HttpListener listener = new HttpListener();
        private readonly Dictionary<string, Func<Call, Reply>> routes = new Dictionary<string, Func<Call, Reply>>();
        private Thread acceptThread;

        public Server(int port)
        {
            Port = port;
            SslPort = port + 1;
        }

        public string HttpAddress { get { return "http://" + Host + ":" + Port; } }

        public void Route(string prefix, Func<Call, Reply> handler)
        {
            lock (routes)
                routes[prefix] = handler;
        }

        public void Start()
        {
            Certificate = EnsureCertificate(SslPort);
            listener.Prefixes.Add(HttpAddress + "/");
            listener.Prefixes.Add("https://" + Host + ":" + SslPort + "/");
            listener.Prefixes.Add("https://" + SslHost + ":" + SslPort + "/");
            listener.Start();
            acceptThread = new Thread(Accept) { IsBackground = true, Name = "StandInServer" };
            acceptThread.Start();
        }

        public void Stop()
        {
            if (listener.IsListening)
                listener.Stop();
            listener.Close();
        }

        public void Dispose()
        {
            Stop();
        }

        private void Accept()
        {
            while (listener.IsListening)
            {
                HttpListenerContext context;
                try
                {
                    context = listener.GetContext();
                }
                catch (Exception)
                {
                    return;
                }
                ThreadPool.QueueUserWorkItem(_ => Handle(context));
            }
        }

        private void Handle(HttpListenerContext context)
        {
            Reply reply;
            try
            {
                string path = context.Request.Url.AbsolutePath;
                KeyValuePair<string, Func<Call, Reply>> route;
                lock (routes)
                    route = routes.Where(r => path.StartsWith(r.Key)).OrderByDescending(r => r.Key.Length).FirstOrDefault();
                Console.WriteLine("{0:HH:mm:ss} {1} {2}", DateTime.Now, context.Request.HttpMethod, context.Request.Url);
                if (route.Value == null)
                {
                    reply = Reply.Error(404);
                }
                else
                {
                    string body;
                    using (StreamReader reader = new StreamReader(context.Request.InputStream, Encoding.UTF8))
                        body = reader.ReadToEnd();
                    reply = route.Value(new Call { Request = context.Request, Rest = path.Substring(route.Key.Length), Body = body });
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine("Route error: " + ex);
                reply = Reply.Error(500);
            }
            try
            {
                context.Response.StatusCode = reply.Status;
                context.Response.ContentType = reply.ContentType;
                context.Response.ContentLength64 = reply.Body.Length;
                context.Response.OutputStream.Write(reply.Body, 0, reply.Body.Length);
                context.Response.Close();
            }
            catch (Exception)
            {
                // The client went away.
            }
        }

        /// <summary>
        /// Mono's HttpListener takes the HTTPS port's certificate and key from
        /// ApplicationData/.mono/httplistener/PORT.cer and PORT.pvk (ApplicationData follows
        /// XDG_CONFIG_HOME); a self-signed pair for localhost is made there when missing.
        /// </summary>
        private static X509Certificate2 EnsureCertificate(int port)
        {
            string dir = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), ".mono", "httplistener");
            string cer = Path.Combine(dir, port + ".cer");
            string pvk = Path.Combine(dir, port + ".pvk");
            if (!File.Exists(cer) || !File.Exists(pvk))
            {
                Directory.CreateDirectory(dir);
                RSA key = new RSACryptoServiceProvider(2048) { PersistKeyInCsp = false };
                Mono.Security.X509.X509CertificateBuilder builder = new Mono.Security.X509.X509CertificateBuilder(3);
                builder.SerialNumber = BitConverter.GetBytes(DateTime.UtcNow.Ticks & 0x7fffffffffffffff);
                builder.IssuerName = "CN=" + SslHost;
                builder.SubjectName = "CN=" + SslHost;
                builder.NotBefore = DateTime.UtcNow.AddDays(-1);
                builder.NotAfter = DateTime.UtcNow.AddYears(5);
                builder.SubjectPublicKey = key;
                builder.Hash = "SHA256";
                builder.Extensions.Add(new Mono.Security.X509.Extensions.SubjectAltNameExtension(null, new[] { SslHost }, new[] { Host }, null));
                File.WriteAllBytes(cer, builder.Sign(key));
                new Mono.Security.Authenticode.PrivateKey { RSA = key }.Save(pvk);
            }
            return new X509Certificate2(cer);
        }
    }
}
