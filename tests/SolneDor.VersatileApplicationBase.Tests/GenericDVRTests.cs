using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Threading;
using Moq;
using NUnit.Framework;
using SolneDor.Base;
using SolneDor.DataAccess;
using SolneDor.DVRPluginAPI;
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

        /// <summary>
        /// A DVR server that connects to the host's port and closes its connection again lets the host go, so that the
        /// runtime drops it from its running plug-ins.
        /// </summary>
        [Test]
        public void TheHostLetsItselfGoWhenItsDvrServerClosesTheConnection()
        {
            var free = new TcpListener(IPAddress.Loopback, 0);
            free.Start();
            int port = ((IPEndPoint)free.LocalEndpoint).Port;
            free.Stop();
            var host = new GenericDVRActivePlugin { VideoServerEntityID = 32, Port = port };
            var closed = new ManualResetEventSlim();
            host.OnConnectionClosed += plugin => closed.Set();
            Assert.AreEqual(Error.OK, host.Init());

            using (var dvrServer = SocketFactory.CreateConnectedSrpcSocket("127.0.0.1", port, 32))
            {
                Thread.Sleep(500);
                Assert.IsFalse(closed.IsSet);
            }

            Assert.IsTrue(closed.Wait(10000));
        }

        /// <summary>
        /// The device definition of a plug-in other than "Stretch" names the recorder groups besides the general ones.
        /// </summary>
        [Test]
        public void TheDeviceDefinitionOfAPluginKeepsItsRecorderGroupsBesideTheGeneralOnes()
        {
            var plugin = new Mock<DVRPlugin>();
            plugin.SetupGet(p => p.PluginName).Returns("Recorder");

            new DefinitionGenerator().GetDeviceDefinition(plugin.Object, out DeviceDefinition definition);

            CollectionAssert.IsSubsetOf(new[] { DeviceGroups.AXSYS, DeviceGroups.General, DeviceGroups.Appearance }, definition.DeviceGroupMemberships);
        }

        /// <summary>
        /// A JPEG frame that the plug-in delivers goes on to the DVR server labelled as Motion JPEG.
        /// </summary>
        [Test]
        public void AJpegLiveFrameOfThePluginGoesToTheDvrServerLabelledAsMotionJpeg()
        {
            GObject sent = null;
            var protocol = new Mock<ICommunicationProtocol>();
            protocol.Setup(p => p.SendREQ(It.IsAny<GObject>(), true, It.IsAny<VmsTimeout>()))
                .Callback<GObject, bool, VmsTimeout>((request, fireAndForget, timeout) => sent = request)
                .Returns(new MethodResult<GObject>(Error.OK));
            var host = new GenericDVRActivePlugin { VideoServerEntityID = 33 };
            host.Srpcd.Protocol = protocol.Object;
            host.VideoSourceChannelMap[1] = 601;

            typeof(GenericDVRActivePlugin).GetMethod("OnLiveFrame", BindingFlags.Instance | BindingFlags.NonPublic)
                .Invoke(host, new object[] { 1, DVRCodec.JPEG, DVRFrameType.I, 640, 480, new byte[] { 0xFF, 0xD8, 0xFF, 0xD9 }, 1000L });

            var frame = GenericDVROnNewFrameReq.FromGObject(sent);
            Assert.AreEqual(601, frame.VideoSourceID);
            Assert.AreEqual((int)VideoCodec.MJPEG, frame.Codec);
        }
    }
}
