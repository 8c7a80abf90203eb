using NUnit.Framework;
using SolneDor.Base;
using SolneDor.DataAccess;
using SolneDor.VersatileApplicationBase.GenericDVR;

namespace SolneDor.VersatileApplicationBase.Tests
{
    /// <summary>
    /// The generic DVR module: the plug-in host of a DVR server answers the device manager's requests.
    /// </summary>
    [TestFixture]
    public class GenericDVRTests
    {
        [Test]
        public void TheHostAnswersAPingAndRefusesInitWhenTheModuleHasNoPluginSelected()
        {
            var host = new GenericDVRActivePlugin { VideoServerEntityID = 31 };

            var ping = host.SrpcCallBack(new GenericDVRPingReq { VideoServerEntityID = 31 }.ToGObject(), 31);
            Assert.AreEqual(Error.OK, ping.Result);
            Assert.IsInstanceOf<GenericDVRPingRsp>(SrpcObjectFactory.CreateResponseFromGObject(ping.ReturnValue));

            var init = host.SrpcCallBack(new GenericDVRInitReq { VideoServerEntityID = 31 }.ToGObject(), 31);
            Assert.AreEqual(Error.Unknown, init.Result);
            Assert.IsNull(host.Plugin);
        }
    }
}
