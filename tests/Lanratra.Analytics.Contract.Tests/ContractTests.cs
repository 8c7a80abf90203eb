using System.Linq;
using System.Windows;
using NUnit.Framework;
using Lanratra.Analytics.Contract.DataClasses;
using Lanratra.Analytics.Contract.Interfaces;

namespace Lanratra.Analytics.Contract.Tests
{
    public class ContractTests
    {
        // A back-end's channel: only the rules it holds matter here.
        class BackEndChannel : ActiveChannel
        {
            public BackEndChannel(params Rule[] rules) { Rules.AddRange(rules); }
            public override int Init(int width, int height, int numberOfColors) => 0;
            public override void ProcessFrame(byte[] frame, long timeStamp) { }
            public override void SetCredentials(string username, string password) { }
            public override void SetExternalServiceParameters(string hostOrIp, int port) { }
            public override LprLane CreateLprLane(string id, string name, Rect area, bool enabled) => new LprLane(id);
            public override void Dispose() { }
            public override string GetErrorDescription(int errorNumber) => "";
        }

        [Test]
        public void MapsTheBackEndsRuleIdToTheLanratraId()
        {
            var door = new Rule("door") { ThirdPartyId = "r1" };
            var fence = new Rule("fence") { ThirdPartyId = "r2" };
            var channel = new BackEndChannel(door, fence);

            channel.SetLanratraRuleId("r2", 17);
            channel.SetLanratraRuleId("unknown", 18);

            Assert.AreEqual(new long[] { -1, 17 }, channel.GetRules().Select(r => r.Id).ToArray());
        }

        [Test]
        public void CopyHasItsOwnLists()
        {
            var original = new ObjectTrackingData(5) { BoundingBox = new Rect(1, 2, 3, 4) };
            original.HistoryPath.Add(new Point(1, 1));
            original.ParentIds.Add(2);

            ObjectTrackingData copy = original.Copy();
            original.HistoryPath.Add(new Point(2, 2));
            original.ParentIds.Clear();

            Assert.AreEqual(5, copy.Id);
            Assert.AreEqual(new Rect(1, 2, 3, 4), copy.BoundingBox);
            Assert.AreEqual(1, copy.HistoryPath.Count);
            CollectionAssert.AreEqual(new long[] { 2 }, copy.ParentIds);
        }
    }
}
