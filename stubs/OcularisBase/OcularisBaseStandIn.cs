// Stands in for the Ocularis base server, which can't be had here: listens on a free port (below 32768)
// of 127.0.0.1 with the OcularisNet channel and answers OCAdapter's messages from the site it holds.
// A log-in with the site's user and password gets the site; a recorder asked to connect reports
// CONNECTING, then CONNECTED, or FAILED_PERM when it is not in the site; camera commands are kept
// in Commands, fired trigger IDs in Fired. Send hands a message (an event, a status) to every client logged in.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Sockets;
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

        public OcularisBaseStandIn()
        {
            // A free port below 32768: the Video+ provider reads the port as an Int16.
            for (Port = 20000 + new Random().Next(10000); ; Port++)
            {
                TcpListener probe = new TcpListener(IPAddress.Loopback, Port);
                try { probe.Start(); probe.Stop(); break; }
                catch (SocketException) { }
            }
            _server = Server.Start(Port);
            _server.Connected += (s, e) => e.ConnectedChannel.GotMessage += (c, m) => Answer((Channel)c, m.ContentObject);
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
