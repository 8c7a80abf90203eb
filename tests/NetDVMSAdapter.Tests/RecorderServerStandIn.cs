// Test stand-in for a recorder server's web front: an HTTP server on 127.0.0.1 (free port) that
// asks for basic authentication when it holds users. GET serves the pages it holds (404 for any
// other path); a SOAP POST is answered by the handler held for its operation, from the request's
// operation element, inside <Operation>Response in the request's namespace, or with a SOAP fault
// (HTTP 500) when the handler throws. Login gives out a new token each time, and the view group
// operations answer from the view groups it holds; every SOAP request is kept.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Security;
using System.Text;
using System.Xml;

namespace NetDVMSAdapter.Tests
{
    public class RecorderServerStandIn : IDisposable
    {
        const string Soap = "http://schemas.xmlsoap.org/soap/envelope/";
        readonly HttpListener _listener = new HttpListener();
        public readonly int Port;
        public readonly Dictionary<string, string> Users = new Dictionary<string, string>();
        public readonly Dictionary<string, string> Pages = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
        public readonly Dictionary<string, Func<XmlElement, string>> Operations = new Dictionary<string, Func<XmlElement, string>>();
        public readonly List<XmlElement> Requests = new List<XmlElement>();
        public readonly List<string> Tokens = new List<string>();
        public readonly Dictionary<string, string> ViewGroups = new Dictionary<string, string>();

        public RecorderServerStandIn()
        {
            Port = FreePort();
            Operations["Login"] = op =>
            {
                Tokens.Add("token-" + (Tokens.Count + 1));
                return "<LoginResult><Token>" + Tokens.Last() + "</Token></LoginResult>";
            };
            Operations["GetViewGroups"] = op =>
            {
                RequireToken(op);
                return "<GetViewGroupsResult>" + string.Concat(ViewGroups.Keys.Select(id =>
                    "<ViewGroupInfo><Id>" + id + "</Id><Name>Main</Name><ReadOnly>false</ReadOnly></ViewGroupInfo>")) + "</GetViewGroupsResult>";
            };
            Operations["GetViewGroupData"] = op =>
                "<GetViewGroupDataResult><ViewGroupData><DataVersion>1</DataVersion><XmlVersion>1</XmlVersion><ViewGroupDataXml>"
                + ViewGroups[Text(op, "viewGroupId")] + "</ViewGroupDataXml></ViewGroupData></GetViewGroupDataResult>";
            _listener.Prefixes.Add("http://127.0.0.1:" + Port + "/");
            _listener.Start();
            _listener.BeginGetContext(OnContext, null);
        }

        public string Address { get { return "127.0.0.1:" + Port; } }

        /// <summary>
        /// A view group holding one group with one view that shows one camera.
        /// </summary>
        public static string OneCameraView(string viewName, string cameraId)
        {
            const string App = ", VideoOS.RemoteClient.Application";
            return "<viewgroup xmlns=''><groups><group displayname='Views' id='sub-1' shortcut=''><groups/><views>"
                + "<view id='view-1' displayname='" + viewName + "' shortcut='1' viewlayouttype='VideoOS.RemoteClient.Application.Data.ViewLayouts.ViewLayout1x1" + App + "'><viewitems>"
                + "<viewitem id='vi-1' displayname='Camera' shortcut='' type='VideoOS.RemoteClient.Application.Data.ContentTypes.CameraContentType.CameraViewItem" + App + "'>"
                + "<iteminfo cameraid='" + cameraId + "' imagequality='100' framerate='0' maintainimageaspectratio='True'/></viewitem>"
                + "</viewitems><properties/></view></views><properties/></group></groups></viewgroup>";
        }

        public static int FreePort()
        {
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            return port;
        }

        /// <summary>
        /// The text of the operation's child element, or null.
        /// </summary>
        public static string Text(XmlElement op, string name)
        {
            XmlElement child = op[name, op.NamespaceURI];
            return child == null ? null : child.InnerText;
        }

        public void RequireToken(XmlElement op)
        {
            if (!Tokens.Contains(Text(op, "token")))
                throw new InvalidOperationException("Unknown token");
        }

        public IEnumerable<XmlElement> Sent(string operation)
        {
            lock (this)
                return Requests.Where(r => r.LocalName == operation).ToList();
        }

        bool Authorized(string header)
        {
            if (Users.Count == 0)
                return true;
            if (header == null || !header.StartsWith("Basic "))
                return false;
            string[] pair = Encoding.UTF8.GetString(Convert.FromBase64String(header.Substring(6))).Split(new[] { ':' }, 2);
            string password;
            return Users.TryGetValue(pair[0], out password) && password == pair[1];
        }

        static string Envelope(string body)
        {
            return "<?xml version=\"1.0\" encoding=\"utf-8\"?><soap:Envelope xmlns:soap=\"" + Soap + "\"><soap:Body>" + body + "</soap:Body></soap:Envelope>";
        }

        void OnContext(IAsyncResult ar)
        {
            HttpListenerContext ctx;
            try { ctx = _listener.EndGetContext(ar); _listener.BeginGetContext(OnContext, null); }
            catch (Exception) { return; }
            HttpListenerResponse response = ctx.Response;
            string reply = "";
            lock (this)
            {
                if (!Authorized(ctx.Request.Headers["Authorization"]))
                {
                    response.StatusCode = 401;
                    response.AddHeader("WWW-Authenticate", "Basic realm=\"recorder\"");
                }
                else if (ctx.Request.HttpMethod == "GET")
                {
                    if (!Pages.TryGetValue(ctx.Request.Url.AbsolutePath, out reply))
                    {
                        response.StatusCode = 404;
                        reply = "";
                    }
                }
                else
                {
                    var doc = new XmlDocument();
                    doc.Load(ctx.Request.InputStream);
                    XmlElement op = doc.GetElementsByTagName("Body", Soap)[0].ChildNodes.OfType<XmlElement>().First();
                    Requests.Add(op);
                    response.ContentType = "text/xml; charset=utf-8";
                    try
                    {
                        reply = Envelope("<" + op.LocalName + "Response xmlns=\"" + op.NamespaceURI + "\">" + Operations[op.LocalName](op) + "</" + op.LocalName + "Response>");
                    }
                    catch (Exception e)
                    {
                        response.StatusCode = 500;
                        reply = Envelope("<soap:Fault><faultcode>soap:Server</faultcode><faultstring>" + SecurityElement.Escape(e.Message) + "</faultstring></soap:Fault>");
                    }
                }
            }
            byte[] bytes = Encoding.UTF8.GetBytes(reply);
            response.ContentLength64 = bytes.Length;
            response.OutputStream.Write(bytes, 0, bytes.Length);
            response.Close();
        }

        public void Dispose()
        {
            _listener.Close();
        }
    }
}
