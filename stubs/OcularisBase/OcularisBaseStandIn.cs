// Stands in for the Ocularis base server, which can't be had here: listens on a free port
// of 127.0.0.1 with the OcularisNet channel and answers OCAdapter's messages from the site it holds.
// A log-in with the site's user and password gets the site; a recorder asked to connect reports
// CONNECTING, then CONNECTED, or FAILED_PERM when it is not in the site; camera commands are kept
// in Commands, fired trigger IDs in Fired. Send hands a message (an event, a status) to every client logged in.
// Started as a program, it reads its port, user and recorders with their cameras from OcularisBase.xml beside it.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Xml.Linq;
using OCAdapter;
using OcularisNet;

namespace OcularisBase
{
    public class OcularisBaseStandIn : IDisposable
    {
        private readonly Server _server;
        private readonly List<Channel> _loggedIn = new List<Channel>();

        public string User = "admin", Password = "admin";
        public BaseSite Site = new BaseSite { Result = Ocularis.LoginResult.Success, Version = "5.2.0.1", Protocol = "ocularis" };
        public List<CameraCommand> Commands = new List<CameraCommand>();
        public List<string> Fired = new List<string>();

        public int Port { get; }
        public string Host { get { return "127.0.0.1:" + Port; } }

        public OcularisBaseStandIn(int port = 0)
        {
            // Unless a port is given, a free one from 20000 up.
            for (Port = port > 0 ? port : 20000 + new Random().Next(10000); port == 0; Port++)
            {
                TcpListener probe = new TcpListener(IPAddress.Loopback, Port);
                try { probe.Start(); probe.Stop(); break; }
                catch (SocketException) { }
            }
            _server = Server.Start(Port);
            _server.Connected += (s, e) => e.ConnectedChannel.GotMessage += (c, m) => Answer((Channel)c, m.ContentObject);
        }

        public static void Main()
        {
            XElement file = XElement.Load(AppDomain.CurrentDomain.BaseDirectory + "OcularisBase.xml");
            using (var standIn = new OcularisBaseStandIn((int)file.Attribute("Port")) { User = (string)file.Attribute("User"), Password = (string)file.Attribute("Password") })
            {
                foreach (XElement server in file.Elements("Server"))
                {
                    var nvr = new BaseServer { ID = (string)server.Attribute("ID"), Label = (string)server.Attribute("Label"), Driver = "ocularis" };
                    foreach (XElement camera in server.Elements("Camera"))
                        nvr.Cameras.Add(new BaseCamera { ID = (string)camera.Attribute("ID"), Name = (string)camera.Attribute("Name"), CanRecord = (bool)camera.Attribute("CanRecord"),
                                                         Presets = camera.Elements("Preset").Select(p => (string)p.Attribute("Name")).ToList() });
                    standIn.Site.Servers.Add(nvr);
                }
                Console.WriteLine("Ocularis base stand-in on " + standIn.Host + "; Enter stops it.");
                if (Console.ReadLine() == null) Thread.Sleep(Timeout.Infinite);
            }
        }

        private void Answer(Channel channel, object message)
        {
            if (message is BaseLogin login)
            {
                bool ok = login.User == User && login.Password == Password;
                if (ok)
                    lock (_loggedIn) _loggedIn.Add(channel);
                channel.Send(ok ? Site : new BaseSite { Result = Ocularis.LoginResult.Failure, Error = "Wrong user name or password" });
            }
            else if (message is NvrConnect connect)
            {
                bool known = Site.Servers.Any(s => s.ID == connect.ServerID);
                channel.Send(new NvrState { ServerID = connect.ServerID, State = OCNVRWrapper.DRIVER_STATE.CONNECTING });
                channel.Send(new NvrState { ServerID = connect.ServerID, State = known ? OCNVRWrapper.DRIVER_STATE.CONNECTED : OCNVRWrapper.DRIVER_STATE.FAILED_PERM });
            }
            else if (message is CameraCommand command)
            {
                lock (Commands) Commands.Add(command);
            }
            else if (message is TriggerCommand trigger)
            {
                lock (Fired) Fired.Add(trigger.TriggerID);
            }
        }

        public void Send(object message)
        {
            lock (_loggedIn)
                foreach (Channel channel in _loggedIn)
                    channel.Send(message);
        }

        public void Dispose()
        {
            _server.Dispose();
        }
    }
}
