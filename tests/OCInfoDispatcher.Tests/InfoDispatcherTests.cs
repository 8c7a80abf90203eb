using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using Moq;
using NUnit.Framework;
using Ocularis;
using OcularisNet;
using OcularisNet.Messages.Push;
using OcularisNet.Messages.VideoWall;
using OcularisNet.Messages.VideoWall.Client.Commands;
using OcularisNet.Messages.VideoWall.Server;

namespace OCInfoDispatcher.Tests
{
    public class InfoDispatcherTests
    {
        private static int FreePort()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }

        private static T Next<T>(BlockingCollection<T> items)
        {
            T item;
            Assert.IsTrue(items.TryTake(out item, 5000), "nothing arrived");
            return item;
        }

        /// <summary>
        /// The hub plays the event server: it lists the wall stations to push clients and hands a
        /// camera pushed to a station on to that station's display as a video assignment.
        /// </summary>
        [Test]
        public void CameraPushedToTheWallStationReachesItsDisplay()
        {
            int port = FreePort();
            var walls = new ConcurrentDictionary<Guid, Channel>();
            Guid station = Guid.NewGuid();
            using (OcularisNet.Server hub = OcularisNet.Server.Start(port))
            {
                hub.Connected += (s, e) => e.ConnectedChannel.GotMessage += (c, m) =>
                {
                    var channel = (Channel)c;
                    if (m.ContentObject is ServerWelcome welcome)
                        walls[welcome._stationID] = channel;
                    else if (m.ContentObject is OcularisNet.Messages.Push.Client)
                        channel.Send(new[] { new OcularisNet.Messages.Push.Client { ClientGuid = station, Name = "Wall 1" } });
                    else if (m.ContentObject is PushCamera camera)
                        walls[camera.DestinationClientGuid].Send(new AssignVideo { _monitorId = 2, _url = camera.CameraUrl });
                };
                var display = new OCVideoWallServer();
                var commands = new BlockingCollection<MonitorCommand>();
                display.OnMonitorCommandReceived = commands.Add;
                var sender = new OCPushVideo();
                var lists = new BlockingCollection<OcularisNet.Messages.Push.Client[]>();
                sender.OnRecipientListChanged = lists.Add;
                try
                {
                    Assert.IsTrue(display.Init("127.0.0.1", port, new ServerWelcome { _stationID = station }));
                    Assert.IsTrue(sender.Connect("127.0.0.1", port.ToString(), "Desk 4"));
                    OcularisNet.Messages.Push.Client wall = Next(lists)[0];
                    Assert.AreEqual("Wall 1", wall.Name);
                    var camera = new Mock<ICamera>();
                    camera.Setup(c => c.GetLiveUrl()).Returns("rtsp://recorder/cam7");

                    sender.SendCameraToRecipient(camera.Object, wall);

                    var assigned = (AssignVideo)Next(commands);
                    Assert.AreEqual(2, assigned._monitorId);
                    Assert.AreEqual("rtsp://recorder/cam7", assigned._url);
                }
                finally
                {
                    sender.Dispose();
                    display.Dispose();
                }
            }
        }

        [Test]
        public void TheFirstDropOfTheLinkIsReported()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            var sender = new OCPushVideo();
            var lost = new BlockingCollection<OCPushVideo>();
            sender.OnLostConnection += lost.Add;
            try
            {
                Assert.IsTrue(sender.Connect("127.0.0.1", port.ToString(), "Desk 4"));
                listener.AcceptSocket().Close();

                Assert.AreSame(sender, Next(lost));
            }
            finally
            {
                sender.Dispose();
                listener.Stop();
            }
        }

        [Test]
        public void JoinAndLeaveWithoutAServerReportFailed()
        {
            var display = new OCVideoWallServer();
            var responses = new List<JoinSiteResponse>();
            display.OnSiteJoined = responses.Add;
            display.OnSiteUnjoined = responses.Add;
            int port = FreePort();

            display.JoinSite("127.0.0.1", port, new JoinSite());
            display.LeaveSite("127.0.0.1", port, new LeaveSite());

            Assert.AreEqual(2, responses.Count);
            Assert.AreEqual(VideoWallResponse.ResponseCodes.FAILED, responses[0].ResponseCode);
            Assert.AreEqual("No connection to server", responses[1].Message);
            display.Dispose();
        }
    }
}
