/*
 * Tests that switching AllowDisabling on makes the general config page view model create stream
 * enable and disable action entities. Setup loads the device definitions and tries each device
 * type through TestableAddHardwareHelper. It stops at the first device created with Error.OK that
 * has a video source child, wraps that child in a single-source configuration and hands it to the
 * testable page view model. The test then turns AllowDisabling on, runs UpdateViewModel and scans
 * the source's children for both action types.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using NUnit.Framework;
using SolneDor.BusinessLogic;
using SolneDor.BusinessLogic.HeavyweightEntities;
using SolneDor.DataAccess;
using SolneDor.Base;

namespace SolneDor.ConfigurationUI
{
    [TestFixture]
    public class VsGeneralConfigPageViewModelTests
    {
        private TestableVsGeneralConfigPageViewModel ViewModelUnderTest;

        [SetUp]
        public void Init()
        {
            // Definitions must be loaded before GetAllDeviceDefinitions is called below.
            Definitions.InitDefinitions("definitions.jar");

            CreateDeviceInfo info = new CreateDeviceInfo();
            info.Host = "localhost";
            info.Name = "TestDevice";
            info.Password = "pass";
            info.User = "admin";
            // The same info object is reused for every definition; only Type changes on each pass.
            info.UsePassword = false;

            List<DeviceDefinition> deviceDefinitions = Definitions.GetAllDeviceDefinitions();

            TestableAddHardwareHelper testHelper = new TestableAddHardwareHelper();

            foreach (DeviceDefinition deviceDefinition in deviceDefinitions)
            {
                info.Type = deviceDefinition.Type;

                DeviceEntity newDevice;
                IEnumerable<TreeLocation> locations;

                Error result = testHelper.CreateDevice(info, out newDevice, out locations);

                // Set once a usable video source is found, so the outer loop can stop after the
                // inner break.
                bool canBreakout = false;

                if (result == Error.OK)
                {
                    foreach (HeavyweightEntity child in newDevice.Children)
                    {
                        // IsEqualOrSubtypeOf also accepts subtypes of VideoSource, so the first
                        // child of any video source kind is taken.
                        if (testHelper.EntityAgent2.IsEqualOrSubtypeOf(EntityType.VideoSource, child.Type))
                        {
                            MultiVideoSourceConfiguration configuration = new MultiVideoSourceConfigurationImpl();
                            configuration.VideoSources.Add(child as VideoSourceEntity);
                            configuration.DeviceDefinitions.Add(deviceDefinition);
                            configuration.OriginalVideoSources.Add((child as VideoSourceEntity).Copy);
                            configuration.AllowDisabling = new MultiConfigEx<bool>(false, true, false);

                            ViewModelUnderTest = new TestableVsGeneralConfigPageViewModel(configuration);
                            // Assigning the wrapper right after construction means UpdateViewModel
                            // finds it non-null and reuses it instead of creating a new one.
                            ViewModelUnderTest.AllowDisabling = new MultiConfigViewModel<bool>(configuration.AllowDisabling);

                            canBreakout = true;

                            break;
                        }
                    }
                }

                if (canBreakout)
                {
                    break;
                }
            }
        }

        /// <summary>
        /// If setup found no device with a video source, ViewModelUnderTest is still null and the
        /// first line of the test throws.
        /// </summary>
        [Test]
        public void TestEnableAllowDisabling()
        {
            // UpdateViewModel pushes VideoSource.AllowDisabling into the wrapper, so the source
            // value set on the next line is the one the refresh uses.
            ViewModelUnderTest.AllowDisabling.Value = true;
            ViewModelUnderTest.VideoSource.AllowDisabling = new MultiConfigEx<bool>(false, true, true);
            ViewModelUnderTest.UpdateViewModel();

            // First throws if VideoSources is empty, so the null assertion below only catches a
            // null element.
            VideoSourceEntity entity = ViewModelUnderTest.VideoSource.VideoSources.First();

            Assert.IsNotNull(entity, "VideoSourceEntity is null");

            if(null != entity)
            {
                bool createdDisableAction = false;
                bool createdEnableAction = false;

                // Each flag is set when its matching action type appears among the source's
                // children; both flags must end up true for the test to pass.
                foreach (HeavyweightEntity he in entity.Children)
                {
                    if((long)he.Type == (long)EntityType.DisableStreamAction)
                    {
                        createdEnableAction = true;
                    }

                    if ((long)he.Type == (long)EntityType.EnableStreamAction)
                    {
                        createdDisableAction = true;
                    }
                }

                Assert.IsTrue(createdDisableAction, "EnableStream Entity was not created!");
                Assert.IsTrue(createdEnableAction, "DisableStream Entity was not created!");
            }
        }
    }
}
