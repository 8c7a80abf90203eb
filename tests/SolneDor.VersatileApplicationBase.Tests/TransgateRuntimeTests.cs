using System.Collections.Generic;
using Moq;
using NUnit.Framework;
using SolneDor.Base;
using SolneDor.BusinessLogic;
using SolneDor.BusinessLogic.HeavyweightEntities;
using SolneDor.BusinessLogic.JwtToken;
using SolneDor.DataAccess.Srpc.Requests;
using SolneDor.DataAccess.Srpc.Responses;
using SolneDor.VersatileApplicationBase;
using SolneDor.VersatileApplicationBase.Transcoding;

namespace SolneDor.VersatileApplicationBase.Tests
{
    /// <summary>
    /// The transcoding module: its devices read their channel entities, and the core's requests reach them through
    /// the module's request callback.
    /// </summary>
    [TestFixture]
    public class TransgateRuntimeTests
    {
        private readonly Dictionary<long, TransCodingGatewayChannelSolneDorEntity> _channels = new Dictionary<long, TransCodingGatewayChannelSolneDorEntity>();
        private Mock<IEntityAgent> _entityAgent;
        private TransgateRuntime _runtime;

        [SetUp]
        public void SetUp()
        {
            _channels.Clear();
            _entityAgent = new Mock<IEntityAgent>();
            _entityAgent.Setup(a => a.GetHeavyweightEntityByID<HeavyweightEntity>(It.IsAny<long>(), It.IsAny<VmsTimeout>()))
                .Returns((long id, VmsTimeout _) => _channels.TryGetValue(id, out var channel)
                    ? new MethodResult<HeavyweightEntity>(channel)
                    : new MethodResult<HeavyweightEntity>(new Error(ErrorCode.OBJECTNOTINSERVICE)));
            _entityAgent.Setup(a => a.SetEntity(It.IsAny<HeavyweightEntity>(), It.IsAny<VmsTimeout>())).Returns(Error.OK);

            var configFactory = new Mock<IConfigFactory>();
            configFactory.Setup(f => f.Create(3)).Returns(new VersatileApplicationConfig(new System.IO.Abstractions.FileSystem()) { ServiceID = 500, Name = "Transcoding" });
            _runtime = new TransgateRuntime(3, configFactory.Object, Mock.Of<IInstallationRepository>());
        }

        private ExtensionDeviceTransgate StartChannel(long id, int status)
        {
            _channels[id] = new TransCodingGatewayChannelSolneDorEntity { ID = id, Name = "Channel " + id, Status = status };
            var device = new ExtensionDeviceTransgate(_entityAgent.Object, Mock.Of<ITokenAgent>(), id);
            Assert.AreEqual(Error.OK, device.Init());
            _runtime.Devices.Add(device);
            return device;
        }

        private AllocateTranscodingChannelRsp Allocate(long requesterId)
        {
            var result = _runtime.SrpcCallBack(new AllocateTranscodingChannelReq { RequesterID = requesterId }.ToGObject(), 1);
            return AllocateTranscodingChannelRsp.FromGObject(result.ReturnValue);
        }

        [Test]
        public void AllocateGivesEachRequesterAFreeWorkingChannelAndRefusesWhenNoneIsLeft()
        {
            StartChannel(11, 1);
            StartChannel(12, 0);
            StartChannel(13, 0);

            var first = Allocate(77);
            Assert.AreEqual(12, first.AllocatedChannelID, "a channel whose status is not Ok is skipped");
            Assert.AreEqual(0, first.ErrorCode);
            Assert.AreEqual(77, _channels[12].AllocatorID);

            Assert.AreEqual(13, Allocate(78).AllocatedChannelID);
            Assert.AreEqual(78, _channels[13].AllocatorID);

            var none = Allocate(79);
            Assert.AreEqual(-1, none.AllocatedChannelID);
            Assert.AreEqual(-39101, none.ErrorCode);
        }

        [Test]
        public void StopDeviceDisablesAndReleasesTheChannelAndRemovesTheDevice()
        {
            var device = StartChannel(21, 0);
            Allocate(5);

            _runtime.SrpcCallBack(new StopDeviceReq { EntityID = 21 }.ToGObject(), 1);

            CollectionAssert.DoesNotContain(_runtime.Devices, device);
            _entityAgent.Verify(a => a.SetEntity(It.Is<TransCodingGatewayChannelSolneDorEntity>(c =>
                c.ID == 21 && !c.ChannelEnabled && c.AllocatorID == -1 && c.TranscodingState == 0), It.IsAny<VmsTimeout>()));
        }

        [Test]
        public void PingIsAnsweredWithTheModulesServiceIdAndType()
        {
            var result = _runtime.SrpcCallBack(new PingReq().ToGObject(), 1);

            var rsp = (PingRsp)DataAccess.SrpcObjectFactory.CreateResponseFromGObject(result.ReturnValue);
            Assert.AreEqual(500, rsp.ID);
            Assert.AreEqual(EntityType.RuntimeTranscondingGateway, rsp.EntityType);
        }

        [Test]
        public void FailedDeviceStartsDoNotHoldUpLaterStarts()
        {
            // No installation is connected, so every start fails while its device is created.
            var starts = System.Threading.Tasks.Task.Run(() =>
            {
                for (long id = 31; id <= 43; id++)
                {
                    _runtime.SrpcCallBack(new StartDeviceReq { EntityID = id }.ToGObject(), 1);
                }
            });

            Assert.IsTrue(starts.Wait(10000), "a start waits for registrations that failed before");
        }
    }
}
