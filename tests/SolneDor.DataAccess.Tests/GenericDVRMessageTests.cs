using NUnit.Framework;
using SolneDor.DataAccess;

namespace SolneDor.DataAccess.Tests
{
    /// <summary>
    /// The generic DVR messages between the device manager and a recorder's plug-in host: each reads back what its
    /// own ToGObject writes.
    /// </summary>
    public class GenericDVRMessageTests
    {
        private static SrpcRequestObject Decode(SrpcRequestObject request) => SrpcObjectFactory.CreateRequestFromGObject(request.ToGObject());

        [Test]
        public void APingRequestCarriesItsVideoServerId()
        {
            Assert.AreEqual(31, ((GenericDVRPingReq)Decode(new GenericDVRPingReq { VideoServerEntityID = 31 })).VideoServerEntityID);
        }

        [Test]
        public void TheRecordersSetupAndDefinitionRequestsCarryTheirVideoServerId()
        {
            Assert.AreEqual(32, ((GenericDVRInitReq)Decode(new GenericDVRInitReq { VideoServerEntityID = 32 })).VideoServerEntityID);
            Assert.AreEqual(33, ((GenericDVRConnectionInfoReq)Decode(new GenericDVRConnectionInfoReq { VideoServerEntityID = 33 })).VideoServerEntityID);
            Assert.AreEqual(34, ((GenericDVRGetDeviceDefinitionReq)Decode(new GenericDVRGetDeviceDefinitionReq { VideoServerEntityID = 34 })).VideoServerEntityID);
            Assert.AreEqual(35, ((GenericDVRGetVideoSourceDefinitionReq)Decode(new GenericDVRGetVideoSourceDefinitionReq { VideoServerEntityID = 35 })).VideoServerEntityID);
            Assert.AreEqual(36, ((GenericDVRGetInputStatesReq)Decode(new GenericDVRGetInputStatesReq { VideoServerEntityID = 36 })).VideoServerEntityID);
        }

        [Test]
        public void AnInputStatesResponseGivesBackItsStates()
        {
            var states = new[] { 1, 0, 1 };

            CollectionAssert.AreEqual(states, GenericDVRGetInputStatesRsp.FromGObject(new GenericDVRGetInputStatesRsp(states).ToGObject()).IOStates);
        }

        [Test]
        public void ARecordingInfosResponseGivesBackItsRanges()
        {
            var ranges = new byte[] { 1, 2, 3, 4 };

            CollectionAssert.AreEqual(ranges, GenericDVRGetRecordingInfosRsp.FromGObject(new GenericDVRGetRecordingInfosRsp(ranges).ToGObject()).Ranges);
        }
    }
}
