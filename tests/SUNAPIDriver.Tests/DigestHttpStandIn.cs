// Test stand-in for an HTTP camera: listens on 127.0.0.1 on a free port, asks every request for
// HTTP Digest (MD5, qop=auth), checks the answer against its user and password, and hands the
// authorised requests to the device model of the subclass. Also compiled by the 074 tests.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Text;
using System.Text.RegularExpressions;

namespace CameraStandIns
{
    public abstract class DigestHttpStandIn : IDisposable
    {
        const string Realm = "camera";
        readonly HttpListener _listener = new HttpListener();
        readonly string _nonce = Guid.NewGuid().ToString("N");
        public string User = "admin", Password = "secret";
        public readonly int Port;
        public List<string> Requests = new List<string>();

        protected DigestHttpStandIn()
        {
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            Port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            _listener.Prefixes.Add("http://127.0.0.1:" + Port + "/");
            _listener.Start();
            _listener.BeginGetContext(OnContext, null);
        }

        public IPEndPoint EndPoint { get { return new IPEndPoint(IPAddress.Loopback, Port); } }

        // path is the local path, args the query and form fields; returns the body, or null for 404
        protected abstract string Answer(string path, Dictionary<string, string> args);

        void OnContext(IAsyncResult ar)
        {
            HttpListenerContext ctx;
            try { ctx = _listener.EndGetContext(ar); _listener.BeginGetContext(OnContext, null); }
            catch (Exception) { return; }
            string body = new StreamReader(ctx.Request.InputStream).ReadToEnd();
            string reply = "";
            var response = ctx.Response;
            if (!Authorized(ctx.Request))
            {
                response.StatusCode = 401;
                response.AddHeader("WWW-Authenticate", "Digest realm=\"" + Realm + "\", nonce=\"" + _nonce + "\", qop=\"auth\", algorithm=MD5");
            }
            else
            {
                var args = new Dictionary<string, string>();
                foreach (string pair in (ctx.Request.Url.Query.TrimStart('?') + "&" + body).Split('&'))
                {
                    int eq = pair.IndexOf('=');
                    if (eq > 0)
                        args[Uri.UnescapeDataString(pair.Substring(0, eq).Replace('+', ' '))] = Uri.UnescapeDataString(pair.Substring(eq + 1).Replace('+', ' '));
                }
                lock (this)
                {
                    Requests.Add(ctx.Request.Url.PathAndQuery + (body.Length > 0 ? " " + body : ""));
                    reply = Answer(ctx.Request.Url.AbsolutePath, args);
                }
                if (reply == null)
                    response.StatusCode = 404;
            }
            byte[] bytes = Encoding.UTF8.GetBytes(reply ?? "");
            response.ContentLength64 = bytes.Length;
            response.OutputStream.Write(bytes, 0, bytes.Length);
            response.Close();
        }

        bool Authorized(HttpListenerRequest request)
        {
            string header = request.Headers["Authorization"];
            if (header == null || !header.StartsWith("Digest "))
                return false;
            var f = new Dictionary<string, string>();
            foreach (Match m in Regex.Matches(header.Substring(7), "(\\w+)=(?:\"([^\"]*)\"|([^,\\s]*))"))
                f[m.Groups[1].Value] = m.Groups[2].Success ? m.Groups[2].Value : m.Groups[3].Value;
            if (!f.ContainsKey("response") || f["username"] != User || f["nonce"] != _nonce)
                return false;
            string ha1 = Md5(User + ":" + Realm + ":" + Password), ha2 = Md5(request.HttpMethod + ":" + f["uri"]);
            string expected = f.ContainsKey("qop")
                ? Md5(ha1 + ":" + _nonce + ":" + f["nc"] + ":" + f["cnonce"] + ":" + f["qop"] + ":" + ha2)
                : Md5(ha1 + ":" + _nonce + ":" + ha2);
            return f["response"] == expected;
        }

        static string Md5(string s)
        {
            using (var md5 = MD5.Create())
                return BitConverter.ToString(md5.ComputeHash(Encoding.UTF8.GetBytes(s))).Replace("-", "").ToLowerInvariant();
        }

        public void Dispose()
        {
            _listener.Close();
        }
    }
}
