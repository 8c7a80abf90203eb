using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using NUnit.Framework;
using SolneDor.EventInterface;
using SolneDor.LenelOnGuard.Connector.EventProperties;
using SolneDor.LenelOnGuard.Connector.InstanceResponse;
using SolneDor.SEIFramework.Configuration;
using SolneDor.SEIPluginConfiguration;

namespace SolneDor.LenelOnGuard.Connector.Tests
{
    /// <summary>
    /// The rules the OnGuard plug-in's connection rests on, against the OpenAccess stand-in.
    /// </summary>
    public class OpenAccessClientTests
    {
        private OpenAccessServer.OpenAccessServer _server;
        private int _port;
        private BlockingCollection<ConnectionStatus> _statuses;

        private class DoorEvents : SeiConfigurationManager
        {
            public DoorEvents() : base(new SEIPluginConfig { NativeEventTypes = { new SeiEventType { Id = "511", Name = "Door Forced Open", ThirdPartyId = "4_1" } } }) { }
        }

        private static int FreePort()
        {
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            var port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            return port;
        }

        [SetUp]
        public void StartServer()
        {
            _statuses = new BlockingCollection<ConnectionStatus>();
            _port = FreePort();
            _server = new OpenAccessServer.OpenAccessServer(_port, "admin", "secret", "id-1");
            _server.TrustCertificate();
            _server.Start();
        }

        [TearDown]
        public void StopServer() => _server.Dispose();

        private OpenAccessClient NewClient(string password = "secret")
            => new OpenAccessClient("127.0.0.1", _port, "app-1", "admin", password, "id-1", 5, _statuses.Add);

        private void WaitFor(ConnectionStatus expected)
        {
            ConnectionStatus status;
            do
            {
                Assert.IsTrue(_statuses.TryTake(out status, 15000), "no " + expected);
            } while (status != expected);
        }

        [Test]
        public void WrongCredentialsAreRefusedAndReportedUnauthorized()
        {
            using (var client = NewClient("wrong"))
            {
                var error = Assert.Throws<SeiException>(client.Connect);
                StringAssert.Contains("Wrong username/password", error.Message);
                Assert.AreEqual(ConnectionStatus.Unauthorized, _statuses.Take());
                Assert.IsEmpty(_server.SessionTokens);
            }
        }

        [TestCase(2)]
        [TestCase(null)]
        public void ATokenExpiringWithinFiveMinutesOrWithoutExpiryLogsInAndIsNotRenewedAtOnce(int? lifetimeMinutes)
        {
            _server.TokenLifetime = lifetimeMinutes.HasValue ? TimeSpan.FromMinutes(lifetimeMinutes.Value) : (TimeSpan?)null;

            using (var client = NewClient())
            {
                client.Connect();
                System.Threading.Thread.Sleep(500);
                Assert.AreEqual(1, _server.SessionTokens.Count());
            }
        }

        [Test]
        public void InstancesAreReadFromEveryPage()
        {
            for (var id = 1; id <= 150; id++)
            {
                _server.AddInstance("Lnl_AlarmInput", new { ID = id, PanelID = 1, AlarmPanelID = 2, InputID = id, Name = "Input " + id });
            }

            using (var client = NewClient())
            {
                client.Connect();
                var inputs = client.GetAllInstances<LnlAlarmInputInstancesResponse, AlarmInputInstance>();
                CollectionAssert.AreEqual(Enumerable.Range(1, 150), inputs.Select(i => i.Properties.ID));
            }
        }

        [Test]
        public void AnEndedSessionIsRenewedAndTheEventSubscriptionMovesToTheNewToken()
        {
            using (var client = NewClient())
            {
                client.Connect();
                var events = new BlockingCollection<HardwareEvent>();
                var subscription = client.AddSubscription(new EventSubscription { description = "doors" });
                using (var subscriber = client.StartSubscriber(subscription, new DoorEvents(), events.Add, (e, states) => { }, _statuses.Add))
                {
                    subscriber.StartReceiving();
                    WaitFor(ConnectionStatus.Connected);
                    var endedToken = _server.SessionTokens.Single();

                    _server.EndSessions();
                    WaitFor(ConnectionStatus.Unauthorized);
                    WaitFor(ConnectionStatus.Connected);

                    Assert.AreNotEqual(endedToken, _server.SessionTokens.Single());
                    _server.PublishEvent(new { event_type = 4, event_subtype = 1, controller_id = 1, device_id = 2 });
                    Assert.IsTrue(events.TryTake(out var doorForced, 10000), "no event after the renewal");
                    Assert.AreEqual(2, doorForced.device_id);
                }
            }
        }

        [Test]
        public void ARequestPastItsOwnTimeoutEndsInTimeoutException()
        {
            var silentServer = new TcpListener(IPAddress.Loopback, 0);
            silentServer.Start();
            try
            {
                var http = new HttpClient(new TimeoutHandler { InnerHandler = new HttpClientHandler() });
                var request = new HttpRequestMessage(HttpMethod.Get, $"http://127.0.0.1:{((IPEndPoint)silentServer.LocalEndpoint).Port}/version");
                request.SetTimeout(TimeSpan.FromMilliseconds(300));
                Assert.ThrowsAsync<TimeoutException>(() => http.SendAsync(request));
            }
            finally
            {
                silentServer.Stop();
            }
        }

        [Test]
        public void AHardwareEventIsReadByTheDataContractConverter()
        {
            var hardwareEvent = OnGuardJsonConverter.ReadToObject<HardwareEvent>(
                "{\"event_type\":4,\"event_subtype\":1,\"controller_id\":1,\"device_id\":2,\"event_source_name\":\"Front door\"}");

            Assert.AreEqual("4_1", BusinessEventSubscriberHandler.GetEventTypeThirdPartyId(hardwareEvent));
            Assert.AreEqual(2, hardwareEvent.device_id);
            Assert.AreEqual("Front door", hardwareEvent.event_source_name);
        }

        [Test]
        public void IntrusionOutputsAreASupportedItemTypeWithTheirDisplayName()
        {
            Assert.Contains(OnGuardItemTypeNames.ITEM_TYPE_TID_LNL_INTRUSIONOUTPUT, OnGuardItemTypeNames.SupportedItemTypes);
            Assert.AreEqual("Intrusion Output", OnGuardItemTypeNames.DisplayName[OnGuardItemTypeNames.ITEM_TYPE_TID_LNL_INTRUSIONOUTPUT]);
        }
    }
}
