using System;
using System.Messaging;
using NUnit.Framework;

namespace Ocularis.Tests
{
    public class AuditorTests
    {
        private static string[] Receive(string path)
        {
            var queue = new MessageQueue(path) { Formatter = new XmlMessageFormatter(new[] { typeof(string) }) };
            return ((string)queue.Receive().Body).Split(new[] { "|;" }, StringSplitOptions.None);
        }

        [Test]
        public void LoggedEntryReachesTheLocalEventQueue()
        {
            var auditor = new Auditor();
            auditor.Start("localhost");
            auditor.SetParams("Operators", "anna", "s-1", "10.0.0.5");
            auditor.Log(AuditActionTypes.SnapshotButton, "snapshot of cam 3");
            auditor.Stop();

            string[] fields = Receive(@".\PRIVATE$\onssieventqueue");

            Assert.AreEqual(new[] { "Operators", "anna", "s-1", "10.0.0.5", "9" }, new ArraySegment<string>(fields, 0, 5));
            Assert.That(DateTimeOffset.Parse(fields[5]), Is.EqualTo(DateTimeOffset.UtcNow).Within(TimeSpan.FromMinutes(1)));
            Assert.AreEqual("snapshot of cam 3", fields[6]);
        }

        [Test]
        public void RemoteHostGetsADirectPathAndMissingParamsReadUnknown()
        {
            var auditor = new Auditor();
            auditor.Log(AuditActionTypes.Authentication, "before start is dropped");
            auditor.Start("no-such-host.invalid");
            auditor.Create(null, "", "s-2", "10.0.0.6");
            auditor.Log(AuditActionTypes.Authentication, "login");
            auditor.Stop();
            auditor.Log(AuditActionTypes.Authentication, "after stop is dropped");

            string[] fields = Receive(@"FormatName:DIRECT=TCP:no-such-host.invalid\PRIVATE$\onssieventqueue");

            Assert.AreEqual(new[] { "Unknown", "Unknown", "s-2", "10.0.0.6", "1" }, new ArraySegment<string>(fields, 0, 5));
            Assert.AreEqual("login", fields[6]);
            Assert.Throws<InvalidOperationException>(() => Receive(@"FormatName:DIRECT=TCP:no-such-host.invalid\PRIVATE$\onssieventqueue"));
        }
    }
}
