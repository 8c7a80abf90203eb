// Test stand-in for a synopsis server's web front: listens on 127.0.0.1 on a free port and answers
// each GET with the page it holds for that path (404 for any other path), counting the requests.
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using System.Text;

namespace SynopsisAdapter.Tests
{
    public class SynopsisServerStandIn : IDisposable
    {
        readonly HttpListener _listener = new HttpListener();
        public readonly Dictionary<string, string> Pages = new Dictionary<string, string>();
        public readonly int Port;
        public int Requests;

        public SynopsisServerStandIn()
        {
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            Port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            _listener.Prefixes.Add("http://127.0.0.1:" + Port + "/");
            _listener.Start();
            _listener.BeginGetContext(OnContext, null);
        }

        void OnContext(IAsyncResult ar)
        {
            HttpListenerContext ctx;
            try { ctx = _listener.EndGetContext(ar); _listener.BeginGetContext(OnContext, null); }
            catch (Exception) { return; }
            string page;
            lock (this)
            {
                Requests++;
                Pages.TryGetValue(ctx.Request.Url.AbsolutePath, out page);
            }
            if (page == null)
                ctx.Response.StatusCode = 404;
            byte[] bytes = Encoding.UTF8.GetBytes(page ?? "");
            ctx.Response.ContentLength64 = bytes.Length;
            ctx.Response.OutputStream.Write(bytes, 0, bytes.Length);
            ctx.Response.Close();
        }

        public void Dispose()
        {
            _listener.Close();
        }
    }
}
