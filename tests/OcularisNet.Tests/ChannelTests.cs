using System;
using System.Collections.Concurrent;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using NUnit.Framework;
using OcularisNet;
using OcularisNet.Messages.VideoWall.Client.Commands;

namespace OcularisNet.Tests
{
    public class ChannelTests
    {
        private static int FreePort()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }

        private static Channel.GotMessageEventArgs Next(BlockingCollection<Channel.GotMessageEventArgs> received)
        {
            Channel.GotMessageEventArgs message;
            Assert.IsTrue(received.TryTake(out message, 5000), "nothing received");
            return message;
        }

        [Test]
        public void ObjectsTravelBothWaysBetweenClientAndServer()
        {
            int port = FreePort();
            var toServer = new BlockingCollection<Channel.GotMessageEventArgs>();
            var toClient = new BlockingCollection<Channel.GotMessageEventArgs>();
            Channel serverChannel = null;
            var connected = new ManualResetEvent(false);
            using (Server server = Server.Start(port))
            {
                server.Connected += (s, e) => { serverChannel = e.ConnectedChannel; serverChannel.GotMessage += (c, m) => toServer.Add(m); connected.Set(); };
                using (var client = new Client())
                {
                    client.Channel.GotMessage += (c, m) => toClient.Add(m);
                    Assert.IsTrue(client.Connect("127.0.0.1", port));
                    Assert.IsTrue(connected.WaitOne(5000), "server saw no connection");

                    var command = new AssignVideo
                    {
                        _url = "rtsp://camera/1",
                        _sourceEvent = new MessageTypes.Event
                        {
                            Id = 42,
                            Occurred = new DateTime(2024, 1, 2, 3, 4, 5),
                            MatchedRule = new MessageTypes.Event.Rule { Name = "Motion", GuidText = "abc" },
                        },
                    };
                    client.Channel.Send(command);
                    var got = (AssignVideo)Next(toServer).ContentObject;
                    Assert.AreEqual("rtsp://camera/1", got._url);
                    Assert.AreEqual(42, got._sourceEvent.Id);
                    Assert.AreEqual("Motion", got._sourceEvent.MatchedRule.Name);

                    serverChannel.Send(new byte[] { 0, 1, 2 });
                    var reply = Next(toClient);
                    Assert.AreEqual(Channel.ContentTypes.Binary, reply.ContentType);
                    CollectionAssert.AreEqual(new byte[] { 0, 1, 2 }, reply.ContentData);
                }
            }
        }

        [Test]
        public void MessageLargerThanTheReceiveBufferArrivesWhole()
        {
            int port = FreePort();
            var toServer = new BlockingCollection<Channel.GotMessageEventArgs>();
            var connected = new ManualResetEvent(false);
            using (Server server = Server.Start(port))
            {
                server.Connected += (s, e) => { e.ConnectedChannel.GotMessage += (c, m) => toServer.Add(m); connected.Set(); };
                using (var client = new Client())
                {
                    Assert.IsTrue(client.Connect(new IPEndPoint(IPAddress.Loopback, port)));
                    Assert.IsTrue(connected.WaitOne(5000), "server saw no connection");

                    byte[] frame = new byte[640 * 480 * 3];
                    frame[frame.Length - 1] = 7;
                    client.Channel.Send(frame);

                    byte[] got = Next(toServer).ContentData;
                    Assert.AreEqual(frame.Length, got.Length);
                    Assert.AreEqual(7, got[got.Length - 1]);
                }
            }
        }

        [Test]
        public void AConnectedChannelIsAmongTheServersClientsWhenConnectedIsRaised()
        {
            int port = FreePort();
            bool listed = false;
            var connected = new ManualResetEvent(false);
            using (Server server = Server.Start(port))
            {
                server.Connected += (s, e) => { listed = server.Clients.Contains(e.ConnectedChannel); connected.Set(); };
                using (var client = new Client())
                {
                    Assert.IsTrue(client.Connect("127.0.0.1", port));
                    Assert.IsTrue(connected.WaitOne(5000), "server saw no connection");
                    Assert.IsTrue(listed);
                }
            }
        }

        [Test]
        public void AGrowRequestAboveTheMaximumMessageSizeDoesNotLiftTheMaximum()
        {
            int port = FreePort();
            int size = 2 * Channel.ReceiveMaximumMessageSizeDefault;
            var received = new ManualResetEvent(false);
            var closed = new ManualResetEvent(false);
            using (Server server = Server.Start(port))
            {
                server.Connected += (s, e) => { e.ConnectedChannel.GotMessage += (c, m) => received.Set(); e.ConnectedChannel.Closed += (c, a) => closed.Set(); };
                using (var client = new Client())
                {
                    Assert.IsTrue(client.Connect(new IPEndPoint(IPAddress.Loopback, port)));
                    byte[] grow = new byte[5];
                    grow[0] = (byte)Channel.TransmissionTypes.GrowSize;
                    BitConverter.GetBytes(size).CopyTo(grow, 1);
                    client.Channel.Send(grow, Channel.ContentTypes.BufferSize);
                    Thread.Sleep(500);
                    client.Channel.Send(new byte[size]);

                    WaitHandle.WaitAny(new WaitHandle[] { received, closed }, 10000);
                    Assert.IsFalse(received.WaitOne(0), "a message above ReceiveMaximumMessageSize was taken in");
                }
            }
        }

        [Test]
        public void AClientDoesNotConnectToAHostNameThatDoesNotResolve()
        {
            using (var client = new Client())
                Assert.IsFalse(client.Connect("no-such-host.invalid", 80));
        }
    }
}
