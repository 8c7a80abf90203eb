using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Security.Cryptography.X509Certificates;
using System.Threading;
using CoreServerStandIn;
using NUnit.Framework;
using SolneDor.Base;
using SolneDor.DataAccess;
using SolneDor.DataAccess.Srpc;

namespace SolneDor.DataAccess.Tests
{
    /// <summary>
    /// SRPC connections to the core server stand-in and to an SrpcDispatcher, through
    /// SrpcCommunicationProtocol as the client parts use it.
    /// </summary>
    public class SrpcConnectionTests
    {
        private static readonly string Loopback = IPAddress.Loopback.ToString();
        private static VmsTimeout Timeout => VmsTimeout.FromSeconds(10);

        private static GObject Request(string name, params object[] param) => GObject.Object2GObject(name, param);

        private static int FreePort()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            var port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }

        [Test]
        public void PlainConnectionExchangesARequestAndItsResponse()
        {
            using (var server = new CoreServer())
            {
                server.Start(0);
                using (var protocol = new SrpcCommunicationProtocol { RemoteHost = Loopback, RemotePort = server.Port, ServiceID = 7 })
                {
                    Assert.AreEqual(Error.OK, protocol.Init());
                    var answer = protocol.SendREQ(Request("Ping"), false, false, Timeout);
                    Assert.AreEqual(Error.OK, answer.Result);
                    Assert.AreEqual(7, answer.ReturnValue.GetChildAt(0).AsInt8);
                }
            }
        }

        [Test]
        public void TlsConnectionWorksOnlyWithThePinnedServerCertificate()
        {
            var certificate = SelfSignedCertificate.Create("localhost");
            var pinned = EnvironmentUtils.GetFileInConfDirectory("cayugaCore.crt");
            using (var server = new CoreServer(certificate))
            {
                server.Start(0);
                using (var unpinned = new SrpcCommunicationProtocolSsl { RemoteHost = Loopback, RemotePort = server.Port, ServiceID = 7 })
                {
                    Assert.AreEqual(new Error(ErrorCode.ERROR_NETWORK_AUTHENTICATION_FAILED), unpinned.Init());
                }

                Directory.CreateDirectory(EnvironmentUtils.GetConfigurationDirectory());
                File.WriteAllBytes(pinned, certificate.Export(X509ContentType.Cert));
                try
                {
                    using (var protocol = new SrpcCommunicationProtocolSsl { RemoteHost = Loopback, RemotePort = server.Port, ServiceID = 8 })
                    {
                        Assert.AreEqual(Error.OK, protocol.Init());
                        var answer = protocol.SendREQ(Request("Ping"), false, false, Timeout);
                        Assert.AreEqual(Error.OK, answer.Result);
                        Assert.AreEqual(8, answer.ReturnValue.GetChildAt(0).AsInt8);
                    }
                }
                finally
                {
                    File.Delete(pinned);
                }
            }
        }

        [Test]
        public void AVersion2PeerIsAnsweredInVersion2()
        {
            using (var server = new CoreServer())
            {
                server.Start(0);
                using (var protocol = new SrpcCommunicationProtocol(SrpcVersion.Version2) { RemoteHost = Loopback, RemotePort = server.Port, ServiceID = 9 })
                {
                    Assert.AreEqual(Error.OK, protocol.Init());
                    Assert.AreEqual(9, protocol.SendREQ(Request("Ping"), false, false, Timeout).ReturnValue.GetChildAt(0).AsInt8);
                    Assert.AreEqual(SrpcVersion.Version2, protocol.Version);
                }
            }
        }

        [Test]
        public void UnknownRequestsAndADroppedConnectionGiveTheirErrors()
        {
            var server = new CoreServer();
            server.Start(0);
            var lost = new ManualResetEventSlim();
            using (var protocol = new SrpcCommunicationProtocol { RemoteHost = Loopback, RemotePort = server.Port, ServiceID = 7 })
            {
                protocol.ReconnectMaxRetries = 0;
                protocol.OnConnectionStateChanged = (sender, state) => { if (state == ConnectionState.Lost) lost.Set(); };
                Assert.AreEqual(Error.OK, protocol.Init());

                Assert.AreEqual(new Error(ErrorCode.Srpc_RequestNotFound), protocol.SendREQ(Request("NoSuchRequest", 1L, 2L), false, false, Timeout).Result);

                server.Dispose();
                Assert.IsTrue(lost.Wait(TimeSpan.FromSeconds(10)));
                // The protocol fails what is pending with ERROR_NETWORK_CONNECTION_LOST right
                // after it reports the loss; what is sent later is refused.
                Thread.Sleep(500);
                Assert.AreEqual(new Error(ErrorCode.ERROR_NETWORK_NOT_CONNECTED_RECONNECTION_EXCEEDED), protocol.SendREQ(Request("Ping"), false, false, Timeout).Result);
            }
        }

        [Test]
        public void NoServerGivesNotConnected()
        {
            using (var protocol = new SrpcCommunicationProtocol { RemoteHost = Loopback, RemotePort = FreePort(), ServiceID = 7 })
            {
                Assert.AreEqual(new Error(ErrorCode.ERROR_NOT_CONNECTED), protocol.Init());
            }
        }

        /// <summary>
        /// A dispatcher with a request name repository, as a service in service mode runs it; its
        /// IPv4 and IPv6 listeners share the port.
        /// </summary>
        private static SrpcDispatcher StartDispatcher(out int port)
        {
            var dispatcher = new SrpcDispatcher();
            dispatcher.SetRequestNameRepository(new SrpcRequestNameRepository(new SrpcVersion3RequestNameIdentifierProvider()));
            port = FreePort();
            Assert.AreEqual(Error.OK, dispatcher.StartListen(IPAddress.Loopback, port));
            return dispatcher;
        }

        [Test]
        public void DispatcherHandsAnInboundRequestToItsHandler()
        {
            using (var dispatcher = StartDispatcher(out var port))
            {
                dispatcher.RegisterRequestName("Echo", (request, serviceID) => new MethodResult<GObject>(new GObject(request.AsString + serviceID)));
                using (var protocol = new SrpcCommunicationProtocol { RemoteHost = Loopback, RemotePort = port, ServiceID = 42 })
                {
                    Assert.AreEqual(Error.OK, protocol.Init());
                    Assert.AreEqual("hello42", protocol.SendREQ(Request("Echo", "hello"), false, false, Timeout).ReturnValue.AsString);
                    Assert.AreEqual(new Error(ErrorCode.Srpc_RequestNotFound), protocol.SendREQ(Request("Other", "hello"), false, false, Timeout).Result);
                }
            }
        }

        [Test]
        public void DispatcherFallsBackToTheHandlerOfTheService()
        {
            using (var dispatcher = StartDispatcher(out var port))
            {
                dispatcher.RegisterServiceID(42, (request, serviceID) => new MethodResult<GObject>(new GObject(request.Name)));
                using (var protocol = new SrpcCommunicationProtocol { RemoteHost = Loopback, RemotePort = port, ServiceID = 42 })
                {
                    Assert.AreEqual(Error.OK, protocol.Init());
                    // The handler sees the request under the name the repository resolved, here none.
                    Assert.AreEqual(string.Empty, protocol.SendREQ(Request("Anything", 1L, 2L), false, false, Timeout).ReturnValue.AsString);
                }
            }
        }

        [Test]
        public void LargeAndTransformedMessagesArriveWhole()
        {
            Func<byte[], byte[]> flip = data => data.Select(b => (byte)(b ^ 0x5A)).ToArray();
            using (var dispatcher = StartDispatcher(out var port))
            {
                dispatcher.SendTransformation = flip;
                dispatcher.ReceiveTransformation = flip;
                dispatcher.RegisterRequestName("Reverse", (request, serviceID) => new MethodResult<GObject>(new GObject(Enumerable.Reverse(request.AsByteArray).ToArray())));
                var payload = Enumerable.Range(0, 3 * 1024 * 1024).Select(i => (byte)(i % 251)).ToArray();
                using (var protocol = new SrpcCommunicationProtocol { RemoteHost = Loopback, RemotePort = port, ServiceID = 1, EncryptTraffic = true, SendTransformation = flip, ReceiveTransformation = flip })
                {
                    Assert.AreEqual(Error.OK, protocol.Init());
                    var answer = protocol.SendREQ(Request("Reverse", payload), false, false, Timeout);
                    Assert.AreEqual(Error.OK, answer.Result);
                    CollectionAssert.AreEqual(Enumerable.Reverse(payload).ToArray(), answer.ReturnValue.AsByteArray);
                }
            }
        }

        [Test]
        public void AnUnansweredRequestTimesOut()
        {
            using (var dispatcher = StartDispatcher(out var port))
            {
                dispatcher.RegisterRequestName("Slow", (request, serviceID) => { Thread.Sleep(3000); return new MethodResult<GObject>(Error.OK); });
                using (var protocol = new SrpcCommunicationProtocol { RemoteHost = Loopback, RemotePort = port, ServiceID = 1 })
                {
                    Assert.AreEqual(Error.OK, protocol.Init());
                    // The caller's wait and the pending-request timer race to end it; either gives a timeout.
                    Error result = protocol.SendREQ(Request("Slow", 1L, 2L), false, false, new VmsTimeout(500)).Result;
                    Assert.That(result, Is.EqualTo(new Error(ErrorCode.ERROR_NETWORK_PROTOCOL_METHOD_TIMEOUT)).Or.EqualTo(new Error(ErrorCode.RPC_TIMEOUT)));
                }
            }
        }

        /// <summary>
        /// The queue the client sends requests from: an entry wakes every waiting consumer, and
        /// one that finds it taken keeps waiting for the next.
        /// </summary>
        [Test]
        public void EveryWaitingConsumerGetsAnEntry()
        {
            var queue = new BlockingQueue<string>();
            var taken = new System.Collections.Concurrent.ConcurrentQueue<string>();
            var consumers = Enumerable.Range(0, 2).Select(_ => new Thread(() => taken.Enqueue(queue.Dequeue()))).ToList();
            consumers.ForEach(consumer => consumer.Start());
            Thread.Sleep(300);
            queue.Enqueue("first");
            Thread.Sleep(300);
            queue.Enqueue("second");
            consumers.ForEach(consumer => Assert.IsTrue(consumer.Join(5000)));
            CollectionAssert.AreEquivalent(new[] { "first", "second" }, taken);
        }

        [Test]
        public void ATriggeredActionCarriesItsData()
        {
            var sent = new SolneDor.DataAccess.Srpc.Requests.TriggerActionReq { ClientID = 3, ActionID = 9, Data = new byte[] { 1, 2, 3 } };
            var wire = ByteArraySerializer.ByteArrayToGObject(ByteArraySerializer.GObjectToByteArray(sent.ToGObject()));
            var received = SolneDor.DataAccess.Srpc.Requests.TriggerActionReq.FromGObject(wire);
            Assert.AreEqual(9, received.ActionID);
            CollectionAssert.AreEqual(sent.Data, received.Data);
        }
    }
}
