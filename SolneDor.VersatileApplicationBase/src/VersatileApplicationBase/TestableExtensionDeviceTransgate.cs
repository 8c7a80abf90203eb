using SolneDor.BusinessLogic;
using SolneDor.BusinessLogic.HeavyweightEntities;
using SolneDor.Base;
using Moq;
using System;


namespace SolneDor.VersatileApplicationBase
{
    /// <summary>
    /// Dummy class for testing ExtensionDeviceTransgate.cs
    /// This class contains empty methods for functions which needs a valid Framework (config) e.g:
    /// protected override Error GetMediaBindingsFromFramework(long id, MediaSecondaryBindingSettingWithPropertiesCollection secondaryBindings)
    /// With these methods you can debug many settings and use the device class. But you cannot test, if the framework calls those commands!
    /// </summary>
    public class TestableExtensionDeviceTransgate : ExtensionDeviceTransgate
    {
        VideoSourceEntity VideoSourceEntity;
        Mock<EntityAgent> EntityAgentMock;


        public TestableExtensionDeviceTransgate(long ID, Guid InstallationID,
                                            VideoSourceEntity videosource)
            : base(ID, InstallationID)
        {
            VideoSourceEntity = videosource;
            EntityAgentMock = new Mock<EntityAgent>();
            // SetEntity and DeregisterService always return Error.OK, so device code runs without
            // a framework behind it.
            EntityAgentMock.Setup(p => p.SetEntity(It.IsAny<HeavyweightEntity>(), It.IsAny<VmsTimeout>())).
                Returns(Error.OK);
            EntityAgentMock.Setup(p => p.DeregisterService(It.IsAny<long>(), It.IsAny<VmsTimeout>())).
                Returns(Error.OK);


            // The device definitions are loaded from the file, which must be present in the
            // working directory when the constructor runs.
            Definitions.InitDefinitions("definitions.jar");
        }

        protected override MethodResult<HeavyweightEntity> GetCameraEntity(long id)
        {
            return new MethodResult<HeavyweightEntity>(VideoSourceEntity);
        }

        protected override EntityAgent EntityAgent
        {
            get { return EntityAgentMock.Object; }
        }
        
  

        protected override Error GetConfig()
        {
            var result = Error.OK;

            // Replaces loading from the framework with an empty default channel entity.
            DeviceConfig = new TransCodingGatewayChannelSolneDorEntity();
            return result;
        }
        /// <summary>
        /// Maps the channel type to its gateway type; any type other than the two named channel
        /// types falls back to the generic TranscodingGateway.
        /// </summary>
        private EntityType GetVideoServerType(VideoSourceEntity videosourceEntity)
        {
            if (videosourceEntity.Type == EntityType.TranscodingGatewayChannelSolneDor)
                return EntityType.TranscodingGatewayNgp;

            if (videosourceEntity.Type == EntityType.TranscodingGatewayChannelBvms)
                return EntityType.TranscodingGatewayBvms;

            return EntityType.TranscodingGateway;
        }


        protected override DeviceDefinition GetDeviceDefinition(VideoSourceEntity videoSource)
        {
            return Definitions.GetDeviceDefinition(GetVideoServerType(videoSource));

        }
    }
}
