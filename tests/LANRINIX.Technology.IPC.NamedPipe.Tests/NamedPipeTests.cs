using System;
using System.Collections.Concurrent;
using System.Threading;
using LANRINIX.Technology.IPC.NamedPipe;
using LANRINIX.Technology.Util;
using NUnit.Framework;

namespace LANRINIX.Technology.IPC.NamedPipe.Tests
{
    public class NamedPipeTests
    {
        private class TraceLog : ILog
        {
            public void Log(string message, LogMessageType type) { Console.WriteLine(type + ": " + message); }
        }

        private static string NewPipeName()
        {
            return "pipetest" + Guid.NewGuid().ToString("N");
        }

        private static Client<string> NewClient(string pipeName, BlockingCollection<string> received)
        {
            var client = new Client<string>(new TraceLog(), ".", pipeName, 200, 50);
            client.ObjectReceived += (s, e) => received.Add(e.obj);
            return client;
        }

        private static string Next(BlockingCollection<string> received)
        {
            string message;
            Assert.IsTrue(received.TryTake(out message, 5000), "nothing received");
            return message;
        }

        [Test]
        public void ClientWaitingForTheServerGetsTheWelcomeThenEachBroadcast()
        {
            string pipeName = NewPipeName();
            var received = new BlockingCollection<string>();
            using (var client = NewClient(pipeName, received))
            using (var server = new Server<string>(new TraceLog(), pipeName))
            {
                var connected = new ManualResetEvent(false);
                server.PipeConnected += (s, e) => { server.Write(e.Stream, "welcome\nto the pipe"); connected.Set(); };
                server.Start();

                Assert.IsTrue(connected.WaitOne(5000), "client never connected");
                server.Broadcast("status");

                Assert.AreEqual("welcome\nto the pipe", Next(received));
                Assert.AreEqual("status", Next(received));
            }
        }

        [Test]
        public void BroadcastDropsAStoppedClientAndStillReachesTheOthers()
        {
            string pipeName = NewPipeName();
            var receivedA = new BlockingCollection<string>();
            var receivedB = new BlockingCollection<string>();
            var connected = new Semaphore(0, 2);
            using (var server = new Server<string>(new TraceLog(), pipeName))
            {
                server.PipeConnected += (s, e) => connected.Release();
                server.Start();
                var clientA = NewClient(pipeName, receivedA);
                using (var clientB = NewClient(pipeName, receivedB))
                {
                    Assert.IsTrue(connected.WaitOne(5000) && connected.WaitOne(5000), "clients never connected");
                    clientA.Stop();

                    server.Broadcast("first");
                    server.Broadcast("second");

                    Assert.AreEqual("first", Next(receivedB));
                    Assert.AreEqual("second", Next(receivedB));
                    Assert.AreEqual(0, receivedA.Count);
                }
            }
        }
    }
}
