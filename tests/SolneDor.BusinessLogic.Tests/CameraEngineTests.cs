using System;
using Moq;
using NUnit.Framework;
using SolneDor.Base;
using SolneDor.BusinessLogic.Camera;
using SolneDor.BusinessLogic.HeavyweightEntities;
using SolneDor.BusinessLogic.MediaStream;

namespace SolneDor.BusinessLogic.Tests
{
    public class CameraEngineTests
    {
        [OneTimeSetUp]
        public void WithoutWpf()
        {
            WpfUnderMono.Resolve();
        }

        /// <summary>
        /// A camera agent made for a camera whose installation is not logged in (so its device is
        /// not known) reports that the camera cannot be loaded.
        /// </summary>
        [Test]
        public void ACameraWhoseInstallationIsNotLoggedInIsNotLoaded()
        {
            var user = new Mock<IUserInformationProvider>();
            user.Setup(provider => provider.GetUserProfile()).Returns(new Profile { ID = 30 });
            var camera = new VideoSourceEntity { ID = 41, Name = "Gate", Type = EntityType.VideoInput, InstallationID = Guid.NewGuid() };

            using (var agent = new CameraAgent(camera, new Mock<IMediaStreamFactory>().Object, user.Object))
            {
                Assert.AreEqual(Error.Unknown, agent.Init(StreamMode.Live));
            }
        }
    }
}
