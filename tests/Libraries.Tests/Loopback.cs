using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;

namespace Libraries.Tests
{
    /// <summary>
    /// In-process HTTP source on a free 127.0.0.1 port: answers each request with the given
    /// function (sent with its length unless the function set SendChunked) and records
    /// "METHOD rawurl" of every request.
    /// </summary>
    internal sealed class Loopback : IDisposable
    {
        private readonly HttpListener listener = new HttpListener();
        public readonly string Url;
        public readonly List<string> Requests = new List<string>();

        public Loopback(Func<HttpListenerContext, byte[]> answer)
        {
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            Url = "http://127.0.0.1:" + ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            listener.Prefixes.Add(Url + "/");
            listener.Start();
            Task.Run(async () =>
            {
                while (listener.IsListening)
                {
                    HttpListenerContext c;
                    try { c = await listener.GetContextAsync(); } catch { return; }
                    lock (Requests) Requests.Add(c.Request.HttpMethod + " " + c.Request.RawUrl);
                    byte[] body = answer(c);
                    if (!c.Response.SendChunked) c.Response.ContentLength64 = body.Length;
                    c.Response.OutputStream.Write(body, 0, body.Length);
                    c.Response.Close();
                }
            });
        }

        public Loopback(string xml) : this(c => Encoding.UTF8.GetBytes(xml)) { }

        public void Dispose() { listener.Close(); }
    }
}
