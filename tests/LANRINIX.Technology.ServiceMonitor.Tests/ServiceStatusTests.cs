using System;
using System.Collections.Concurrent;
using LANRINIX.Technology.ServiceMonitor;
using LANRINIX.Technology.Util;
using NUnit.Framework;

namespace LANRINIX.Technology.ServiceMonitor.Tests
{
    // ServiceMonitor itself polls the Windows service control manager; under Mono ServiceController
    // throws NotImplementedException, so these tests publish status through the proxy and consumer.
    public class ServiceStatusTests
    {
        private class RecordingLog : ILog
        {
            public readonly ConcurrentQueue<LogMessageType> Types = new ConcurrentQueue<LogMessageType>();
            public void Log(string message, LogMessageType type) { Types.Enqueue(type); Console.WriteLine(type + ": " + message); }
        }

        [Test]
        public void StatusProvidedUpstreamReachesAConsumerThroughARelayingProxy()
        {
            var log = new RecordingLog();
            string upstreamPipe = "status" + Guid.NewGuid().ToString("N");
            string relayPipe = "status" + Guid.NewGuid().ToString("N");
            var upstream = new ServiceStatusProxy(log, upstreamPipe);
            var relay = new ServiceStatusProxy(log, relayPipe);
            var fromUpstream = new ServiceStatusConsumer(log, ".", upstreamPipe, 200, 50);
            var fromRelay = new ServiceStatusConsumer(log, ".", relayPipe, 200, 50);
            var received = new BlockingCollection<ServiceStatusMessage>();
            fromRelay.StatusChanged += (s, e) => received.Add(e.Status);
            upstream.Start();
            relay.Start();
            fromUpstream.Start();
            fromRelay.Start();
            relay.AddConsumer(fromUpstream);
            try
            {
                var sent = new ServiceStatusMessage { Host = "host1", Service = "EventCoordinator", Status = ServiceMonitor.ServiceStatus.Fail, TimeStamp = new DateTime(2024, 5, 6, 7, 8, 9) };
                ServiceStatusMessage got = null;
                // Both consumers connect in the background: provide until the status comes through.
                for (int i = 0; i < 50 && got == null; i++)
                {
                    upstream.ProvideStatus(sent);
                    received.TryTake(out got, 100);
                }

                Assert.IsNotNull(got, "status never arrived");
                Assert.AreEqual("host1", got.Host);
                Assert.AreEqual("EventCoordinator", got.Service);
                Assert.AreEqual(ServiceMonitor.ServiceStatus.Fail, got.Status);
                Assert.AreEqual(sent.TimeStamp, got.TimeStamp);
            }
            finally
            {
                fromRelay.Stop();
                fromUpstream.Stop();
                relay.Stop();
                upstream.Stop();
            }
        }

        [Test]
        public void StatusProvidedToAStoppedProxyIsDroppedWithAWarning()
        {
            var log = new RecordingLog();
            var proxy = new ServiceStatusProxy(log, "status" + Guid.NewGuid().ToString("N"));
            proxy.ProvideStatus(new ServiceStatusMessage { Status = ServiceMonitor.ServiceStatus.Pass });
            CollectionAssert.Contains(log.Types, LogMessageType.Warning);
        }
    }
}
