/*
 * An NUnit fixture that tests MultiVideoSourceConfiguration.CheckAndDeleteSuperfluousVideoProfiles
 * against an entity loaded from an XML file. SetUp loads definitions, deserializes a VMSEntity,
 * turns it into a video server entity and builds a configuration holding its first video source,
 * copies of the source and server as originals, and one device definition. The first test leaves
 * the servers without a device definition and expects no deletion and a false result. The second
 * assigns the definition to both servers and expects the five profiles to shrink to one. The
 * helpers map entity types to parent types and copy entities by a round trip through VMSEntity.
 */
using System.IO;
using System.Linq;
using NUnit.Framework;
using SolneDor.BusinessLogic;
using SolneDor.BusinessLogic.HeavyweightEntities;
using SolneDor.ConfigurationUI;
using SolneDor.DataAccess;
using SolneDor.Base;
using System.Xml.Serialization;


namespace SolneDor.ConfigurationUI.Tests
{
    [TestFixture]
    public class CheckAndDeleteSuperfluousVideoProfilesTest
    {
        //Always the assisted video server
        DeviceEntity DeviceEntityUnderTest;
        //Always the assisted device definiition
        DeviceDefinition DeviceDefinition;

        /// <summary>
        /// Stays null if the server has no video source child, so both tests would then fail with a
        /// NullReferenceException rather than an assertion.
        /// </summary>
        MultiVideoSourceConfiguration VideoSourceConfiguration;

        [SetUp]
        public void Init()
        {
            // Both data files use relative paths, so they resolve against the test run's working
            // directory.
            Definitions.InitDefinitions(@"Tests\definitions.jar");
            XmlSerializer ser = new XmlSerializer(typeof(SolneDor.DataAccess.VMSEntity));
            SolneDor.DataAccess.VMSEntity vmsEntity;
            using (FileStream fs = new FileStream(@"Tests\QueryingVideoProfiles.xml", FileMode.Open))
            {
                vmsEntity = (SolneDor.DataAccess.VMSEntity)ser.Deserialize(fs);

            }
            Assert.IsNotNull(vmsEntity);

            // FromVMSEntity takes a callback that resolves parent entity types;
            // GetParentEntityType below supplies it.
            DeviceEntityUnderTest = (VideoServerEntity)HeavyweightEntity.FromVMSEntity(vmsEntity,
                
           (entityType) => GetParentEntityType(entityType)
            );

            DeviceDefinition = Definitions.GetDeviceDefinition((EntityType)202334);

            // Find returns only the first child that is a VideoSourceEntity.
            HeavyweightEntity assistedChild = DeviceEntityUnderTest.Children.Find(a => a is VideoSourceEntity);

            if (assistedChild != null)
            {

              VideoSourceConfiguration = new MultiVideoSourceConfigurationImpl();
              VideoSourceConfiguration.VideoSources.Add(assistedChild as VideoSourceEntity);
              // The originals are built by serializing and rebuilding, so they are separate
              // objects from the entities under test.
              VideoSourceConfiguration.OriginalVideoSources.Add(CreateCopyVideoSourceEntity(VideoSourceConfiguration.VideoSources[0]));

              VideoSourceConfiguration.DeviceDefinitions.Add(DeviceDefinition);
              VideoSourceConfiguration.VideoServers.Add((VideoServerEntity)DeviceEntityUnderTest);
              VideoSourceConfiguration.OriginalVideoServers.Add(CreateCopyVideoServerEntity(VideoSourceConfiguration.VideoServers[0]));
            }
        }

        [Test]
        public void TestCheckAndDeleteSuperfluousVideoProfilesDuringQuery()
        {
            // Checks the precondition from the XML file before the call.
            Assert.True(((VideoSourceConfiguration.VideoSources[0] as VideoSourceEntity).VideoProfiles.Count == 5), "The saved entity should have 5 additional videoprofiles");

            bool result = VideoSourceConfiguration.CheckAndDeleteSuperfluousVideoProfiles();

            Assert.True(!result, "The saved entity is in the state of querying, so there should be no deletion of Profiles");
            Assert.True(((VideoSourceConfiguration.VideoSources[0] as VideoSourceEntity).VideoProfiles.Count == 5), "The  entity should still have 5 additional videoprofiles");

        }

        /// <summary>
        /// Differs from the first test only by assigning the device definition to both the current
        /// and the original server before the call.
        /// </summary>
        [Test]
        public void TestCheckAndDeleteSuperfluousVideoProfilesAfterQuery()
        {
            (VideoSourceConfiguration.VideoServers[0] as VideoServerEntity).DeviceDefinition = DeviceDefinition;
            (VideoSourceConfiguration.OriginalVideoServers[0] as VideoServerEntity).DeviceDefinition = DeviceDefinition;

            Assert.True(((VideoSourceConfiguration.VideoSources[0] as VideoSourceEntity).VideoProfiles.Count == 5), "The saved entity should have 5 additional videoprofiles");

            bool result = VideoSourceConfiguration.CheckAndDeleteSuperfluousVideoProfiles();

            Assert.True(result, "The saved entity has more videoprofiles than the definition says, so it should delete the extra ones");
            Assert.True(((VideoSourceConfiguration.VideoSources[0] as VideoSourceEntity).VideoProfiles.Count == 1), "The  entity should have 1 additional videoprofile after check and delete");

        }

        #region helper methods gathered from other tests
        /// <summary>
        /// Worked ranges: the first range is strictly between 9813 and 9897 and gives 98; the
        /// second is strictly between 9901 and 9970 and gives 99. The bounds themselves and 9897 to
        /// 9901 fall through to -1.
        /// </summary>
        EntityType GetParentEntityType(EntityType entityType)
        {
            const int DEFINITION_ID_SUPERVISIONLICENSEVIDEOSERVER = 9843;

            if (entityType == (EntityType)202334) //VideoSource
            {
                return (EntityType)200; //VideoServer
            }
            else if (entityType == (EntityType)212313) //VideoSinkEntity
            {
                return (EntityType)210; //VideoSink
            }
            else if ((entityType > (EntityType)(DEFINITION_ID_SUPERVISIONLICENSEVIDEOSERVER - 30.0))
                  && (entityType < (EntityType)(DEFINITION_ID_SUPERVISIONLICENSEVIDEOSERVER + 54)))
            {
                return (EntityType)98; //SupervisionLicenseVideoServer
            }
            else if ((entityType > (EntityType)(DEFINITION_ID_SUPERVISIONLICENSEVIDEOSERVER + 58.0))
                  && (entityType < (EntityType)(DEFINITION_ID_SUPERVISIONLICENSEVIDEOSERVER + 127)))
            {
                return (EntityType)99; //SupervisionLicenseVideoSink
            }
            else
            {
                // Any type that matches no branch maps to -1.
                return (EntityType)(-1);
            }
        }
        
        /// <summary>
        /// The copy is made by converting to VMSEntity and back, with the same parent-type callback
        /// as SetUp.
        /// </summary>
        VideoSourceEntity CreateCopyVideoSourceEntity(VideoSourceEntity videoSourceEntity)
        {
            VMSEntity vmsEntity = videoSourceEntity.ToVMSEntity();
            VideoSourceEntity result = (VideoSourceEntity)HeavyweightEntity.FromVMSEntity(vmsEntity, GetParentEntityType);

            return result;
        }

        VideoServerEntity CreateCopyVideoServerEntity(VideoServerEntity videoServerEntity)
        {
            VMSEntity vmsEntity = videoServerEntity.ToVMSEntity();
            VideoServerEntity result = (VideoServerEntity)HeavyweightEntity.FromVMSEntity(vmsEntity, GetParentEntityType);

            return result;
        }

        #endregion
    }
}
