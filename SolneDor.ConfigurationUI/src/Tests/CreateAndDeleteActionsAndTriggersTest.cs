/*
 * NUnit tests that check how two configuration page view models bring a device's trigger and
 * action children into line with its device definition. Each test either uses the device built in
 * Init or deserializes an XML fixture into a VMSEntity and converts it into a heavyweight entity
 * tree. It then wraps the video source and video server in multi-configuration objects, together
 * with their definitions and rebuilt copies that serve as the original state. Those objects are
 * handed to a view model, UpdateViewModel is called, and the test counts children of specific
 * entity types before and after. The shared fields hold the current device, its definitions and
 * the view models, and tests that load a fixture overwrite the device and definition set by Init.
 */
using System;
using System.IO;
using System.Collections.Generic;
using DotNetIMV1Wrapper;
using NUnit.Framework;
using SolneDor.Base;
using SolneDor.BusinessLogic;
using SolneDor.BusinessLogic.HeavyweightEntities;
using SolneDor.DataAccess;
using System.Xml.Serialization;

namespace SolneDor.ConfigurationUI.Tests
{
    [TestFixture]
    public class CreateAndDeleteActionsAndTriggersTest
    {
        /// <summary>
        /// Built fresh inside each action test around that test's video source configuration, so it
        /// carries no state from one action test to the next.
        /// </summary>
        private TestableVsGeneralConfigPageViewModel VsGeneralConfigPageViewModelUnderTest;
        /// <summary>
        /// Created once, with the fixture object, and reused by every trigger test. Each test must
        /// assign both MultiVideoSource and MultiVideoServer before calling any of its query or
        /// update methods, because values from an earlier test stay in place otherwise.
        /// </summary>
        private TestableVsGenericEventTriggerConfigPageViewModel VsGenericEventTriggerConfigPageViewModelUnderTest =
            new TestableVsGenericEventTriggerConfigPageViewModel();
        
        /// <summary>
        /// Set by Init to a newly created device. The XML fixture tests replace it with the video
        /// server loaded from their file.
        /// </summary>
        private DeviceEntity DeviceEntityUnderTest;
        /// <summary>
        /// Looked up by Init from the driver type. Fixture tests replace it with the definition
        /// attached to the loaded video server.
        /// </summary>
        private DeviceDefinition DeviceDefinition;
        /// <summary>
        /// Set only in Init, from the first video source type supported by Init's device
        /// definition. Fixture tests keep passing this value even after they swap the device
        /// definition.
        /// </summary>
        private VideoCameraDefinition VideoCameraDefinition;

        /// <summary>
        /// Supplies CreateDevice for Init and EntityAgent2.NextId, which gives the ids for actions
        /// the tests create by hand.
        /// </summary>
        private TestableAddHardwareHelper AddHardwareHelper = new TestableAddHardwareHelper();

        /// <summary>
        /// Runs before every test, so each test starts with a newly created device and reloaded
        /// definitions. Fixture tests then overwrite part of that state.
        /// </summary>
        [SetUp]
        public void Init()
        {
            // Definitions must be loaded from the archive before any of the definition lookups
            // below can succeed.
            Definitions.InitDefinitions("definitions.jar");

            var deviceInfo = new CreateDeviceInfo();
            deviceInfo.Host = "localhost";
            deviceInfo.Name = "TestDevice";
            deviceInfo.Password = "pass";
            deviceInfo.User = "admin";
            deviceInfo.UsePassword = false;

            Definitions.GetAllDeviceDefinitions();

            DeviceEntity device = null;
            // Picks the definition for the driver type that Init builds the device from. Its Type
            // is copied into deviceInfo just below, so the created device and DeviceDefinition
            // refer to the same definition.
            DeviceDefinition = DeviceDefinitionHelper.GetDeviceDefinition(EntityType.HardwareDriversHW500F);
            // Uses the first supported video source type, so the definition must list at least
            // one, or indexing element 0 throws.
            VideoCameraDefinition = Definitions.GetVideoCameraDefinition(DeviceDefinition.SupportedVideoSourceTypes[0]);
            deviceInfo.Type = DeviceDefinition.Type;
            IEnumerable<TreeLocation> locationPath;
            // The device is returned through the out parameter and kept in DeviceEntityUnderTest.
            // The location path it also returns is not used by any test.
            AddHardwareHelper.CreateDevice(deviceInfo, out device, out locationPath);
            DeviceEntityUnderTest = device;
        }

        /// <summary>
        /// Loads a fixture with more generic event triggers than the definition lists. It expects
        /// UpdateViewModel to delete every trigger that is not whitelisted and to leave the total
        /// at 18.
        /// </summary>
        [Test]
        public void TestRedundantGenericTriggerDeletion()
        {
            // The serializer reads the whole fixture as one VMSEntity. FromVMSEntity then builds
            // the heavyweight tree, using GetParentEntityType to resolve parent types.
            XmlSerializer serializer = new XmlSerializer(typeof(VMSEntity));
            FileStream fs = new FileStream("Tests\\DuplicateGenericEventTriggers.xml", FileMode.Open);
            VMSEntity vmsEntity = (VMSEntity)serializer.Deserialize(fs);
            // The cast requires the fixture root to convert to a VideoServerEntity; anything else
            // throws InvalidCastException before any assertion runs.
            DeviceEntityUnderTest = (VideoServerEntity)HeavyweightEntity.FromVMSEntity(vmsEntity, GetParentEntityType);
            DeviceDefinition = (DeviceEntityUnderTest as VideoServerEntity).DeviceDefinition;

            // Only the first video source child is used. If the fixture has none, the test skips
            // every assertion and passes.
            HeavyweightEntity videoSourceEntity = DeviceEntityUnderTest.Children.Find(a => a is VideoSourceEntity);
            if (videoSourceEntity != null)
            {
                    // The video source configuration carries the live source, a rebuilt copy as
                    // the original, both definitions and the owning server. The view model works
                    // from these lists.
                    MultiVideoSourceConfiguration multiVideoSourceConfiguration = new MultiVideoSourceConfigurationImpl();
                    multiVideoSourceConfiguration.VideoSources.Add(videoSourceEntity as VideoSourceEntity);
                // The original entry is rebuilt from the source's VMSEntity form instead of
                // reusing the same reference, so it records the state from before UpdateViewModel.
                multiVideoSourceConfiguration.OriginalVideoSources.Add(CreateCopyVideoSourceEntity(multiVideoSourceConfiguration.VideoSources[0]));
                    multiVideoSourceConfiguration.DeviceDefinitions.Add(DeviceDefinition);
                    multiVideoSourceConfiguration.VideoCameraDefinitions.Add(VideoCameraDefinition);
                    multiVideoSourceConfiguration.VideoServers.Add(DeviceEntityUnderTest as VideoServerEntity);

                    MultiVideoServerConfiguration multiVsConfiguration = new MultiVideoServerConfigurationImpl();
                    multiVsConfiguration.VideoServers.Add(DeviceEntityUnderTest as VideoServerEntity);
                    multiVsConfiguration.DeviceDefinitions.Add(DeviceDefinition);
                    multiVsConfiguration.OriginalVideoServers.Add(CreateCopyVideoServerEntity(DeviceEntityUnderTest as VideoServerEntity));
                    // Both configurations are needed because triggers are counted at server level
                    // as well as at source level.
                    VsGenericEventTriggerConfigPageViewModelUnderTest.MultiVideoSource = multiVideoSourceConfiguration;
                    VsGenericEventTriggerConfigPageViewModelUnderTest.MultiVideoServer = multiVsConfiguration;

                // Generic event triggers can sit on the server or on the video source, so every
                // count in these tests adds the two levels together.
                List<HeavyweightEntity> videoServerGenericEventsOnVsLevel = DeviceEntityUnderTest.Children.FindAll(a => a.Type == EntityType.TriggerGenericEventTriggerTotal);
                List<HeavyweightEntity> videoServerGenericEventsOnVcLevel = videoSourceEntity.Children.FindAll(a => a.Type == EntityType.TriggerGenericEventTriggerTotal);

                // Precondition on the fixture: the total must differ from the number of generic
                // events in the definition, otherwise the test would not exercise any deletion.
                Assert.False(videoServerGenericEventsOnVcLevel.Count + videoServerGenericEventsOnVsLevel.Count == DeviceDefinition.SupportedGenericEvents.Count, "This videoserver already has the expected Number of Generic Events from the Defintion");
                List<string> nonWhitelistedGenericEventTriggers = VsGenericEventTriggerConfigPageViewModelUnderTest.GetAllNonWhitelistedGenericEventTriggers();
                // Before the update, the fixture is expected to contain exactly 939 trigger names
                // that are not whitelisted.
                Assert.True(nonWhitelistedGenericEventTriggers.Count == 939, " Number of expected triggers is different than actual triggers.");
                // After this call, the same query must return an empty list, meaning every
                // non-whitelisted trigger was removed.
                VsGenericEventTriggerConfigPageViewModelUnderTest.UpdateViewModel();
                nonWhitelistedGenericEventTriggers = VsGenericEventTriggerConfigPageViewModelUnderTest.GetAllNonWhitelistedGenericEventTriggers();
                Assert.True(nonWhitelistedGenericEventTriggers.Count == 0, " Videoserver has non whitelisted generic event triggers, that should'nt be the case.");
                List<HeavyweightEntity> videoSourceGenericEventsOnVcLevelAfterWl = videoSourceEntity.Children.FindAll(a => a.Type == EntityType.TriggerGenericEventTriggerTotal);

                List<HeavyweightEntity> videoSourceGenericEventsOnVsLevelAfterWl = DeviceEntityUnderTest.Children.FindAll(a => a.Type == EntityType.TriggerGenericEventTriggerTotal);
                // Counts both levels again after the update, and the combined total must equal 18.
                Assert.True(videoSourceGenericEventsOnVcLevelAfterWl.Count + videoSourceGenericEventsOnVsLevelAfterWl.Count == 18, "Not the expected Number of Generic Events from the Defintion after whitelisting");
            }

            if (fs != null)
                fs.Close();
        }

        /// <summary>
        /// Same fixture as the previous test, but some triggers are enabled first. This checks that
        /// being enabled does not stop a non-whitelisted trigger from being deleted.
        /// </summary>
        [Test]
        public void TestEnabledGenericTriggerDeletion()
        {
            XmlSerializer serializer = new XmlSerializer(typeof(VMSEntity));
            FileStream fs = new FileStream("Tests\\DuplicateGenericEventTriggers.xml", FileMode.Open);
            VMSEntity vmsEntity = (VMSEntity)serializer.Deserialize(fs);
            DeviceEntityUnderTest = (VideoServerEntity)HeavyweightEntity.FromVMSEntity(vmsEntity, GetParentEntityType);
            DeviceDefinition = (DeviceEntityUnderTest as VideoServerEntity).DeviceDefinition;

            HeavyweightEntity videoSourceEntity = DeviceEntityUnderTest.Children.Find(a => a is VideoSourceEntity);
            if (videoSourceEntity != null)
            {
                // Enables the first 100 server-level generic triggers. GetRange throws if the
                // fixture has fewer than 100 of them at that level.
                DeviceEntityUnderTest.Children.FindAll(a => a.Type == EntityType.TriggerGenericEventTriggerTotal).GetRange(0, 100).ForEach(p => p.Enabled = true);

                MultiVideoSourceConfiguration multiVideoSourceConfiguration = new MultiVideoSourceConfigurationImpl();
                multiVideoSourceConfiguration.VideoSources.Add(videoSourceEntity as VideoSourceEntity);
                multiVideoSourceConfiguration.OriginalVideoSources.Add(CreateCopyVideoSourceEntity(multiVideoSourceConfiguration.VideoSources[0]));
                multiVideoSourceConfiguration.DeviceDefinitions.Add(DeviceDefinition);
                multiVideoSourceConfiguration.VideoCameraDefinitions.Add(VideoCameraDefinition);
                multiVideoSourceConfiguration.VideoServers.Add(DeviceEntityUnderTest as VideoServerEntity);

                MultiVideoServerConfiguration multiVsConfiguration = new MultiVideoServerConfigurationImpl();
                multiVsConfiguration.VideoServers.Add(DeviceEntityUnderTest as VideoServerEntity);
                multiVsConfiguration.DeviceDefinitions.Add(DeviceDefinition);
                multiVsConfiguration.OriginalVideoServers.Add(CreateCopyVideoServerEntity(DeviceEntityUnderTest as VideoServerEntity));
                VsGenericEventTriggerConfigPageViewModelUnderTest.MultiVideoSource = multiVideoSourceConfiguration;
                VsGenericEventTriggerConfigPageViewModelUnderTest.MultiVideoServer = multiVsConfiguration;

                List<HeavyweightEntity> videoServerGenericEventsOnVsLevel = DeviceEntityUnderTest.Children.FindAll(a => a.Type == EntityType.TriggerGenericEventTriggerTotal);
                List<HeavyweightEntity> videoServerGenericEventsOnVcLevel = videoSourceEntity.Children.FindAll(a => a.Type == EntityType.TriggerGenericEventTriggerTotal);

                Assert.False(videoServerGenericEventsOnVcLevel.Count + videoServerGenericEventsOnVsLevel.Count == DeviceDefinition.SupportedGenericEvents.Count, "This videoserver already has the expected Number of Generic Events from the Defintion");
                // Only non-whitelisted triggers that are also enabled are counted here. The
                // fixture plus the 100 enabled above must produce exactly 90.
                List<string> nonWhitelistedEnabledGenericEventTriggers = VsGenericEventTriggerConfigPageViewModelUnderTest.GetNonWhitelistedEnabledGenericEventTriggers();
                Assert.True(nonWhitelistedEnabledGenericEventTriggers.Count == 90, " There are more activate non whitelisted generic event triggers than expected.");
                // After the update, both the full list and the enabled-only list must be empty,
                // and the total must again be 18.
                VsGenericEventTriggerConfigPageViewModelUnderTest.UpdateViewModel();
                var nonWhitelistedAllGenericEventTriggers = VsGenericEventTriggerConfigPageViewModelUnderTest.GetAllNonWhitelistedGenericEventTriggers();
                Assert.True(nonWhitelistedAllGenericEventTriggers.Count == 0, " Videoserver has non whitelisted generic event triggers, that should'nt be the case.");
                var nonWhitelistedEnabledGenericEventTriggersAfterWl = VsGenericEventTriggerConfigPageViewModelUnderTest.GetNonWhitelistedEnabledGenericEventTriggers();
                Assert.True(nonWhitelistedEnabledGenericEventTriggersAfterWl.Count == 0, " Videoserver has non whitelisted enabled generic event triggers, that should'nt be the case.");

                List<HeavyweightEntity> videoSourceGenericEventsOnVcLevelAfterWl = videoSourceEntity.Children.FindAll(a => a.Type == EntityType.TriggerGenericEventTriggerTotal);
                List<HeavyweightEntity> videoSourceGenericEventsOnVsLevelAfterWl = DeviceEntityUnderTest.Children.FindAll(a => a.Type == EntityType.TriggerGenericEventTriggerTotal);
                Assert.True(videoSourceGenericEventsOnVcLevelAfterWl.Count + videoSourceGenericEventsOnVsLevelAfterWl.Count == 18, "Not the expected Number of Generic Events from the Defintion after whitelisting");
            }

            if (fs != null)
                fs.Close();
        }

        /// <summary>
        /// Works on the device from Init. It checks that duplicate actions stay until the server
        /// has a definition assigned, and are reduced to one each once it does.
        /// </summary>
        [Test]
        public void TestRedundantActionDeletion()
        {
            HeavyweightEntity videoSourceEntity = DeviceEntityUnderTest.Children.Find(a => a is VideoSourceEntity);
            if (videoSourceEntity != null)
            {
                    // Each action gets a fresh id from NextId. The same three types are added so
                    // that each type then has a duplicate on the video source.
                    ActionEntity alertRecordingStartAction = new ActionEntity(AddHardwareHelper.EntityAgent2.NextId, "AlertRecordingStart", EntityType.ActionAlertRecordingStart, 3003);
                ActionEntity alertRecordingStopAction = new ActionEntity(AddHardwareHelper.EntityAgent2.NextId, "AlertRecordingStop", EntityType.ActionAlertRecordingStop, 3003);
                ActionEntity ftpExportAction = new ActionEntity(AddHardwareHelper.EntityAgent2.NextId, "FtpExport", EntityType.ActionFtpExport, 3003);
                    videoSourceEntity.AddChild(alertRecordingStartAction);
                    videoSourceEntity.AddChild(alertRecordingStopAction);
                    videoSourceEntity.AddChild(ftpExportAction);
                // Expecting 2 after adding one of each shows that the device created in Init
                // already carries exactly one action of each of the three types.
                TestNumberOfActionsInChildren(videoSourceEntity, 2);

                    MultiVideoSourceConfiguration multiVideoSourceConfiguration = new MultiVideoSourceConfigurationImpl();
                    multiVideoSourceConfiguration.VideoSources.Add(videoSourceEntity as VideoSourceEntity);
                multiVideoSourceConfiguration.OriginalVideoSources.Add(CreateCopyVideoSourceEntity(multiVideoSourceConfiguration.VideoSources[0]));
                    multiVideoSourceConfiguration.DeviceDefinitions.Add(DeviceDefinition);
                    multiVideoSourceConfiguration.VideoCameraDefinitions.Add(VideoCameraDefinition);
                    multiVideoSourceConfiguration.VideoServers.Add(DeviceEntityUnderTest as VideoServerEntity);

                // The view model is built around this configuration only. This test gives it no
                // server configuration.
                VsGeneralConfigPageViewModelUnderTest = new TestableVsGeneralConfigPageViewModel(multiVideoSourceConfiguration);
                VsGeneralConfigPageViewModelUnderTest.UpdateViewModel();
                // After the first update the duplicates are still there, at 2 each. At this point
                // the server's DeviceDefinition has not yet been set by the test.
                TestNumberOfActionsInChildren(videoSourceEntity,2);

                // Assigning the definition to the server is what makes the second update remove
                // the duplicates, bringing each type from 2 down to 1.
                multiVideoSourceConfiguration.VideoServers[0].DeviceDefinition = DeviceDefinition;
                VsGeneralConfigPageViewModelUnderTest.UpdateViewModel();
                TestNumberOfActionsInChildren(videoSourceEntity, 1);
            }
        }

        /// <summary>
        /// Removes all three action types from Init's device and checks that UpdateViewModel
        /// recreates exactly one of each.
        /// </summary>
        [Test]
        public void TestCreateMissingActions()
        {
            HeavyweightEntity videoSourceEntity = DeviceEntityUnderTest.Children.Find(a => a is VideoSourceEntity);
            if (videoSourceEntity != null)
            {
                // RemoveAll works directly on the source's Children list. The configuration below
                // is built after this, so its original copy also has no actions.
                videoSourceEntity.Children.RemoveAll(a => a.Type == EntityType.ActionAlertRecordingStart);
                videoSourceEntity.Children.RemoveAll(a => a.Type == EntityType.ActionAlertRecordingStop);
                videoSourceEntity.Children.RemoveAll(a => a.Type == EntityType.ActionFtpExport);
                TestNumberOfActionsInChildren(videoSourceEntity, 0);

                MultiVideoSourceConfiguration multiVideoSourceConfiguration = new MultiVideoSourceConfigurationImpl();
                multiVideoSourceConfiguration.VideoSources.Add(videoSourceEntity as VideoSourceEntity);
                multiVideoSourceConfiguration.OriginalVideoSources.Add(CreateCopyVideoSourceEntity(multiVideoSourceConfiguration.VideoSources[0]));
                multiVideoSourceConfiguration.DeviceDefinitions.Add(DeviceDefinition);
                multiVideoSourceConfiguration.VideoCameraDefinitions.Add(VideoCameraDefinition);
                multiVideoSourceConfiguration.VideoServers.Add(DeviceEntityUnderTest as VideoServerEntity);
                VsGeneralConfigPageViewModelUnderTest = new TestableVsGeneralConfigPageViewModel(multiVideoSourceConfiguration);

                // One update is enough to go from 0 to 1 for each of the three types.
                VsGeneralConfigPageViewModelUnderTest.UpdateViewModel();
                TestNumberOfActionsInChildren(videoSourceEntity, 1);
            }
        }

        /// <summary>
        /// Multi-channel fixture with too many triggers. Each video source is checked on its own
        /// against only the definition events that share its entry number.
        /// </summary>
        [Test]
        public void TestRedundantGenericTriggerDeletionMultiChannel()
        {
            XmlSerializer serializer = new XmlSerializer(typeof(VMSEntity));
            FileStream fs = new FileStream("Tests\\HikvisionGenericMultiChannelTooManyTriggers.xml", FileMode.Open);
            VMSEntity vmsEntity = (VMSEntity)serializer.Deserialize(fs);
            DeviceEntityUnderTest = (VideoServerEntity)HeavyweightEntity.FromVMSEntity(vmsEntity, GetParentEntityType);
            DeviceDefinition = (DeviceEntityUnderTest as VideoServerEntity).DeviceDefinition;

            List<HeavyweightEntity> listOfVideoSource = DeviceEntityUnderTest.Children.FindAll(a => a is VideoSourceEntity);
            if (listOfVideoSource != null)
            {
                // Each iteration rebuilds both configurations and reassigns them to the shared
                // view model. Updates from earlier channels stay in the entity tree, however,
                // since the tree itself is reused.
                foreach (HeavyweightEntity childEntity in listOfVideoSource)
                {
                    VideoSourceEntity videoSourceEntity = childEntity as VideoSourceEntity;
                    bool videoServerHasGenericEvents = false;
                    // In this fixture the channel with ServerEntryNr 1 is expected to already
                    // match its definition count. Every other channel is expected to start with a
                    // mismatch.
                    if (videoSourceEntity.ServerEntryNr == 1)
                    {
                        videoServerHasGenericEvents = true;
                    }

                    // Filters the definition's events by channel. For example, a source with
                    // ServerEntryNr 2 is compared only with the events whose SourceNumber is 2.
                    var listOfExpectedGenericEvents = DeviceDefinition.SupportedGenericEvents.FindAll(a => a.SourceNumber == videoSourceEntity.ServerEntryNr);
                    MultiVideoSourceConfiguration multiVideoSourceConfiguration = new MultiVideoSourceConfigurationImpl();
                    multiVideoSourceConfiguration.VideoSources.Add(videoSourceEntity);
                    multiVideoSourceConfiguration.OriginalVideoSources.Add(CreateCopyVideoSourceEntity(multiVideoSourceConfiguration.VideoSources[0]));
                    multiVideoSourceConfiguration.DeviceDefinitions.Add(DeviceDefinition);
                    multiVideoSourceConfiguration.VideoCameraDefinitions.Add(VideoCameraDefinition);
                    multiVideoSourceConfiguration.VideoServers.Add(DeviceEntityUnderTest as VideoServerEntity);

                    MultiVideoServerConfiguration multiVsConfiguration = new MultiVideoServerConfigurationImpl();
                    multiVsConfiguration.VideoServers.Add(DeviceEntityUnderTest as VideoServerEntity);
                    multiVsConfiguration.DeviceDefinitions.Add(DeviceDefinition);
                    multiVsConfiguration.OriginalVideoServers.Add(CreateCopyVideoServerEntity(DeviceEntityUnderTest as VideoServerEntity));
                    VsGenericEventTriggerConfigPageViewModelUnderTest.MultiVideoSource = multiVideoSourceConfiguration;
                    VsGenericEventTriggerConfigPageViewModelUnderTest.MultiVideoServer = multiVsConfiguration;

                    // Server-level triggers are added into every channel's total, so a trigger
                    // kept at server level counts toward each channel's comparison.
                    List<HeavyweightEntity> videoServerGenericEventsOnVsLevel = DeviceEntityUnderTest.Children.FindAll(a => a.Type == EntityType.TriggerGenericEventTriggerTotal);
                    List<HeavyweightEntity> videoServerGenericEventsOnVcLevel = videoSourceEntity.Children.FindAll(a => a.Type == EntityType.TriggerGenericEventTriggerTotal);
                    if (videoServerHasGenericEvents)
                    {
                        // Channel 1 must already be equal before the update.
                        Assert.True(videoServerGenericEventsOnVcLevel.Count + videoServerGenericEventsOnVsLevel.Count == listOfExpectedGenericEvents.Count, "This videoserver does not have the expected Number of Generic Events from the Defintion");
                    }
                    else
                    {
                        // Every other channel must differ before the update, so its update really
                        // has something to change.
                        Assert.False(videoServerGenericEventsOnVcLevel.Count + videoServerGenericEventsOnVsLevel.Count == listOfExpectedGenericEvents.Count, "This videoserver already has the expected Number of Generic Events from the Defintion");
                    }

                    // After the update, each channel, including channel 1, must have no
                    // non-whitelisted triggers left and must match its own expected count.
                    VsGenericEventTriggerConfigPageViewModelUnderTest.UpdateViewModel();
                    List<string> nonWhitelistedGenericEventTriggers = VsGenericEventTriggerConfigPageViewModelUnderTest.GetAllNonWhitelistedGenericEventTriggers();
                    Assert.True(nonWhitelistedGenericEventTriggers.Count == 0, " Videoserver has non whitelisted generic event triggers, that should'nt be the case.");

                    List<HeavyweightEntity> videoSourceGenericEventsOnVcLevelAfterWl = videoSourceEntity.Children.FindAll(a => a.Type == EntityType.TriggerGenericEventTriggerTotal);
                    List<HeavyweightEntity> videoSourceGenericEventsOnVsLevelAfterWl = DeviceEntityUnderTest.Children.FindAll(a => a.Type == EntityType.TriggerGenericEventTriggerTotal);
                    Assert.True(videoSourceGenericEventsOnVcLevelAfterWl.Count + videoSourceGenericEventsOnVsLevelAfterWl.Count == listOfExpectedGenericEvents.Count, "Not the expected Number of Generic Events from the Defintion");
                }
            }
        }

        /// <summary>
        /// Uses a multi-channel fixture that is already consistent. Every channel must match its
        /// definition before the update and still match afterwards, so the update must neither add
        /// nor delete generic triggers there.
        /// </summary>
        [Test]
        public void TestGenericTriggerChecksMultiChannel()
        {
            XmlSerializer serializer = new XmlSerializer(typeof(VMSEntity));
            FileStream fs = new FileStream("Tests\\HikvisionGenericMultiChannel.xml", FileMode.Open);
            VMSEntity vmsEntity = (VMSEntity)serializer.Deserialize(fs);
            DeviceEntityUnderTest = (VideoServerEntity)HeavyweightEntity.FromVMSEntity(vmsEntity, GetParentEntityType);
            DeviceDefinition = (DeviceEntityUnderTest as VideoServerEntity).DeviceDefinition;

            List<HeavyweightEntity> listOfVideoSource = DeviceEntityUnderTest.Children.FindAll(a => a is VideoSourceEntity);
            if (listOfVideoSource != null)
            {
                foreach (HeavyweightEntity childEntity in listOfVideoSource)
                {
                    VideoSourceEntity videoSourceEntity = childEntity as VideoSourceEntity;
                    var listOfExpectedGenericEvents = DeviceDefinition.SupportedGenericEvents.FindAll(a => a.SourceNumber == videoSourceEntity.ServerEntryNr);
                    MultiVideoSourceConfiguration multiVideoSourceConfiguration = new MultiVideoSourceConfigurationImpl();
                    multiVideoSourceConfiguration.VideoSources.Add(videoSourceEntity);
                    multiVideoSourceConfiguration.OriginalVideoSources.Add(CreateCopyVideoSourceEntity(multiVideoSourceConfiguration.VideoSources[0]));
                    multiVideoSourceConfiguration.DeviceDefinitions.Add(DeviceDefinition);
                    multiVideoSourceConfiguration.VideoCameraDefinitions.Add(VideoCameraDefinition);
                    multiVideoSourceConfiguration.VideoServers.Add(DeviceEntityUnderTest as VideoServerEntity);

                    MultiVideoServerConfiguration multiVsConfiguration = new MultiVideoServerConfigurationImpl();
                    multiVsConfiguration.VideoServers.Add(DeviceEntityUnderTest as VideoServerEntity);
                    multiVsConfiguration.DeviceDefinitions.Add(DeviceDefinition);
                    multiVsConfiguration.OriginalVideoServers.Add(CreateCopyVideoServerEntity(DeviceEntityUnderTest as VideoServerEntity));
                    VsGenericEventTriggerConfigPageViewModelUnderTest.MultiVideoSource = multiVideoSourceConfiguration;
                    VsGenericEventTriggerConfigPageViewModelUnderTest.MultiVideoServer = multiVsConfiguration;

                    List<HeavyweightEntity> videoServerGenericEventsOnVsLevel = DeviceEntityUnderTest.Children.FindAll(a => a.Type == EntityType.TriggerGenericEventTriggerTotal);
                    List<HeavyweightEntity> videoServerGenericEventsOnVcLevel = videoSourceEntity.Children.FindAll(a => a.Type == EntityType.TriggerGenericEventTriggerTotal);
                        // This precondition applies to every channel in this fixture, unlike the
                        // previous test, where only channel 1 starts out equal.
                        Assert.True(videoServerGenericEventsOnVcLevel.Count + videoServerGenericEventsOnVsLevel.Count == listOfExpectedGenericEvents.Count, "This videoserver does not have the expected Number of Generic Events from the Defintion");

                        // Runs with the configurations assigned for the current channel only.
                        VsGenericEventTriggerConfigPageViewModelUnderTest.UpdateViewModel();
                    List<string> nonWhitelistedGenericEventTriggers = VsGenericEventTriggerConfigPageViewModelUnderTest.GetAllNonWhitelistedGenericEventTriggers();
                    Assert.True(nonWhitelistedGenericEventTriggers.Count == 0, " Videoserver has non whitelisted generic event triggers, that should'nt be the case.");

                    List<HeavyweightEntity> videoSourceGenericEventsOnVcLevelAfterWl = videoSourceEntity.Children.FindAll(a => a.Type == EntityType.TriggerGenericEventTriggerTotal);
                    List<HeavyweightEntity> videoSourceGenericEventsOnVsLevelAfterWl = DeviceEntityUnderTest.Children.FindAll(a => a.Type == EntityType.TriggerGenericEventTriggerTotal);
                    Assert.True(videoSourceGenericEventsOnVcLevelAfterWl.Count + videoSourceGenericEventsOnVsLevelAfterWl.Count == listOfExpectedGenericEvents.Count, "Not the expected Number of Generic Events from the Defintion");
                }
            }
        }

        /// <summary>
        /// Asserts that the three action types each appear exactly expectedValue times. Only direct
        /// children of the given entity are counted, so actions placed deeper in the tree are not
        /// seen.
        /// </summary>
        private void TestNumberOfActionsInChildren(HeavyweightEntity videoSourceEntity, int expectedValue)
        {
            List<HeavyweightEntity> alertRecordingStart = videoSourceEntity.Children.FindAll(a => a.Type == EntityType.ActionAlertRecordingStart);
            List<HeavyweightEntity> alertRecordingStop = videoSourceEntity.Children.FindAll(a => a.Type == EntityType.ActionAlertRecordingStop);
            List<HeavyweightEntity> ftpExportStart = videoSourceEntity.Children.FindAll(a => a.Type == EntityType.ActionFtpExport);
            // Each message includes the expected and actual counts, so a failure shows which
            // action type is off and by how much.
            Assert.True(alertRecordingStart.Count == expectedValue, "Expected Number of AlertRecordingStart Actions was " + expectedValue + ", but found " + alertRecordingStart.Count);
            Assert.True(alertRecordingStop.Count == expectedValue, "Expected Number of AlertRecordingStop Actions was " + expectedValue + ", but found " + alertRecordingStop.Count);
            Assert.True(ftpExportStart.Count == expectedValue, "Expected Number of ExportFtp Actions was " + expectedValue + ", but found " + ftpExportStart.Count);
        }

        /// <summary>
        /// Makes a separate copy by turning the entity into its VMSEntity form and rebuilding it
        /// with the same parent-type mapping used for fixtures. The tests store this copy as the
        /// original state.
        /// </summary>
        private VideoSourceEntity CreateCopyVideoSourceEntity(VideoSourceEntity videoSourceEntity)
        {
            return (VideoSourceEntity)HeavyweightEntity.FromVMSEntity(videoSourceEntity.ToVMSEntity(), GetParentEntityType);
        }

        /// <summary>
        /// Same round trip as the video source copy, used for the original video server list.
        /// </summary>
        private VideoServerEntity CreateCopyVideoServerEntity(VideoServerEntity videoServerEntity)
        {
            return (VideoServerEntity)HeavyweightEntity.FromVMSEntity(videoServerEntity.ToVMSEntity(), GetParentEntityType);
        }

        /// <summary>
        /// Parent-type resolver passed to every FromVMSEntity call. It maps an entity type to the
        /// type of the entity that should own it. Types matched by none of the branches, including
        /// TriggerGenericEventTriggerTotal itself, map to Unknown.
        /// </summary>
        private EntityType GetParentEntityType(EntityType entityType)
        {
            // The video server driver type and device IP addressing both belong under a hardware
            // device.
            if (entityType == EntityType.HardwareDriversHW500F || entityType == EntityType.AddressingDeviceIPAddress)
            {
                // A hardware device is the parent of both the server driver and the device
                // address.
                return EntityType.HardwareDevice;
            }
            else if (entityType == EntityType.HardwareDriversVC203IP || entityType == EntityType.AddressingVideoCameraIPAddress)
            {
                // The camera driver type and camera IP addressing both belong under a hardware
                // channel.
                return EntityType.HardwareChannel;
            }
            else if (entityType > EntityType.TriggerGenericEventTriggerTotal && (long)entityType < 9897)
            {
                // This range compares enum values numerically. Any type strictly above
                // TriggerGenericEventTriggerTotal and below 9897 belongs to the video server.
                return EntityType.HardwareVideoServer;
            }
            else if ((long)entityType > 9901 && (long)entityType < 9970)
            {
                // Second open range. For example, a type whose value is 9950 lands here and maps
                // to HardwareVideoServer, while values from 9897 to 9901 match neither range and
                // fall through to Unknown.
                return EntityType.HardwareVideoServer;
            }
            else
                return EntityType.Unknown;
        }
    }
}
