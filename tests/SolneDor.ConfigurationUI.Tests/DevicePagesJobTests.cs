using System;
using System.Collections.Generic;
using System.Linq;
using CoreServerStandIn;
using Moq;
using NUnit.Framework;
using SolneDor.Base;
using SolneDor.BusinessLogic;
using SolneDor.BusinessLogic.HeavyweightEntities;
using SolneDor.ConfigurationUI.ViewModels.AccessControl;
using SolneDor.ConfigurationUI.ViewModels.Analytics;
using SolneDor.ConfigurationUI.ViewModels.GND;
using SolneDor.Controls;
using SolneDor.Controls.ViewModels.Configuration;

namespace SolneDor.ConfigurationUI.Tests
{
    /// <summary>
    /// The device pages whose views now reach their view models' commands and flags (the GND's inputs, the TDSI's
    /// event groups and triggers), through 060's own code; what they hand on is what the device's layer stores (config
    /// layers don't load under Mono, see SystemAndShellJobTests).
    /// </summary>
    public class DevicePagesJobTests : CoreStandInJobTests
    {
        private static IConfigLayerViewModel LayerHolding(HeavyweightEntity device, Guid installationID = default)
        {
            var layer = new Mock<IConfigLayerViewModel>();
            layer.Setup(l => l.InstallationID).Returns(installationID);
            layer.Setup(l => l.HeavyweightEntity).Returns(device);
            return layer.Object;
        }

        /// <summary>
        /// A GND input's activation clicked and another's shift-clicked (the view's IsShiftDown) activates the inputs
        /// between; a flagged input dropped by Delete leaves the others numbered from 1, which the layer stores, and the
        /// dropped one is no longer among those it keeps.
        /// </summary>
        [Test]
        public void AShiftClickOnAGndInputSetsTheInputsBetweenAndDeleteNumbersTheRestFromOne()
        {
            var gnd = new GNDEntity();
            for (int number = 1; number <= 4; number++)
            {
                gnd.AddChild(new GNDInput(60 + number, "Input " + number) { InputNumber = number });
            }
            var page = new GNDInputsConfigPageViewModel { ConfigLayerViewModel = LayerHolding(gnd) };
            page.UpdateViewModel(null, true);

            page.Items[0].Enabled = true;
            page.IsShiftDown = true;
            page.Items[3].Enabled = true;
            Assert.IsTrue(page.Items.All(i => i.Enabled));

            page.IsShiftDown = false;
            page.Items[1].Delete = true;
            page.Delete.Execute(null);

            var stored = page.Items.Convert<GNDInputViewModel, GNDInput>(false).ToList();
            CollectionAssert.AreEqual(new[] { 61L, 63L, 64L }, stored.Select(i => i.ID));
            CollectionAssert.AreEqual(new[] { 1, 2, 3 }, stored.Select(i => i.InputNumber));
            Assert.IsTrue(stored.All(i => i.Enabled));
        }

        /// <summary>
        /// A disabled 3D analytics device whose camera was taken away (none selected, which its page asks for only while the device is enabled) saves
        /// without a camera.
        /// </summary>
        [Test]
        public void ADisabled3DAnalyticsDeviceWithoutACameraIsSavedWithoutOne()
        {
            var device = new AnalyticsServer3DDevice { CameraID = 101 };
            var page = new AnalyticsServer3DDeviceConfigPageViewModel { ConfigLayerViewModel = LayerHolding(device) };
            page.UpdateEntity(null);

            Assert.AreEqual(-1, device.CameraID);
        }

        /// <summary>
        /// A TDSI event group added on its page (with a new ID from the core) is offered to the triggers on the
        /// trigger page; a trigger added there and given the group stores its ID, and the group page stores the group
        /// with its event types. (Mono's DependencyObject has no Equals, so the groups are told apart by reference and
        /// the group is given to a trigger that had none.)
        /// </summary>
        [Test]
        public void ATdsiEventGroupAddedIsOfferedToTheTriggersAndStoredWithTheTriggerThatTakesIt()
        {
            using (var server = NewSite())
            {
                server.Start(0);
                var installation = LogIn(server);
                var tdsi = new TDSIDevice();
                tdsi.EventGroups.Add(new TDSIEventGroup { ID = 71, Name = "Doors", EventTypes = new List<long>() });
                tdsi.AddChild(new TDSITrigger { ID = 81, Name = "Gate", EventGroupID = 71 });
                var layer = LayerHolding(tdsi, installation.InstallationID);
                var groupsPage = new TDSIEventGroupsConfigPageViewModel { ConfigLayerViewModel = layer };
                var triggersPage = new TDSITriggerConfigPageViewModel(groupsPage) { ConfigLayerViewModel = layer };
                groupsPage.UpdateViewModel(installation.EntityAgent, true);
                triggersPage.UpdateViewModel(installation.EntityAgent, true);
                var gate = triggersPage.Triggers.Single();
                Assert.AreEqual("Doors", gate.EventGroup.Name);

                groupsPage.AddCommand.Execute(null);
                var added = groupsPage.EventGroups.SelectedItem;
                added.Name = "Alarms";
                added.EventTypes.Elements[2].IsChecked = true;
                Assert.IsTrue(gate.EventGroups.Any(g => ReferenceEquals(g, added)));
                Assert.AreEqual("Doors", gate.EventGroup.Name);

                triggersPage.AddCommand.Execute(null);
                var alarm = triggersPage.Triggers.Last();
                alarm.EventGroup = alarm.EventGroups.Single(g => ReferenceEquals(g, added));

                Assert.Greater(added.ID, 0);
                Assert.AreEqual(added.ID, alarm.ToTrigger().EventGroupID);
                groupsPage.UpdateEntity(installation.EntityAgent);
                var storedGroup = tdsi.EventGroups.Single(g => g.ID == added.ID);
                Assert.AreEqual("Alarms", storedGroup.Name);
                CollectionAssert.AreEqual(new[] { added.EventTypes.Elements[2].Value.Value }, storedGroup.EventTypes);
            }
        }

        /// <summary>
        /// An SPC whose output 2 has its switch-on trigger but no switch-off trigger yet: the outputs page shows both
        /// outputs, and output 2 is stored with a new switch-off trigger beside its switch-on trigger.
        /// </summary>
        [Test]
        public void AnSpcOutputWithOnlyItsSwitchOnTriggerIsShownAndStoredWithANewSwitchOffTrigger()
        {
            var spc = new SPCDevice();
            spc.AddChild(new DigitalOutputHigh(91, "Gate on") { OutputNumber = 1 });
            spc.AddChild(new DigitalOutputLow(92, "Gate off") { OutputNumber = 1 });
            spc.AddChild(new DigitalOutputHigh(93, "Light on") { OutputNumber = 2, HoldTime = 5000 });
            var page = new SPCOutputsConfigPageViewModel { ConfigLayerViewModel = LayerHolding(spc) };
            page.UpdateViewModel(null, true);

            CollectionAssert.AreEqual(new[] { "Gate on", "Light on" }, page.Outputs.Select(o => o.NameOn));
            var stored = SPCOutputWrapper.Convert(page.Outputs.ToList(), true);
            Assert.AreEqual(93, stored.Item1.Single().ID);
            Assert.AreEqual(-1, stored.Item2.Single().ID);
            Assert.AreEqual(2, stored.Item2.Single().OutputNumber);
            Assert.AreEqual(5000, stored.Item2.Single().HoldTime);
        }

        /// <summary>
        /// An access point whose main camera is Door (101) with Hall (102) ticked as extra camera: Hall unticked and
        /// Yard (103) chosen as main camera store Yard alone, without the old main camera and the camera unticked; the
        /// page's view list is not filled (its Init is not run), and the stored view stays.
        /// </summary>
        [Test]
        public void AnAccessPointStoresItsNewMainCameraWithoutTheOldOneAndTheCameraUnticked()
        {
            using (var server = NewSite())
            {
                server.AddEntity(Below(new HeavyweightEntity(70, "Door controller", EntityType.GenericAccessControl, -1) { Enabled = true }, 0, (long)EntityID.PhysicalRoot));
                var accessPoint = new GenericAccessPoint { ID = 75, Name = "Front door", Type = EntityType.GenericAccessControlPoint, Enabled = true, CameraID = 101, Cams = { 101, 102 } };
                server.AddEntity(Below(accessPoint, 0, 70));
                server.Start(0);
                var installation = LogIn(server);
                accessPoint = installation.EntityAgent.GetHeavyweightEntityByID<GenericAccessPoint>(75).ReturnValue;
                var page = new AccessControlAccessPointGeneralConfigPageViewModel { ConfigLayerViewModel = LayerOf(installation, accessPoint) };
                page.AllCamsBinding.Add(new QueryPanelItemViewModel("Door", false, 101));
                page.AllCamsBinding.Add(new QueryPanelItemViewModel("Hall", false, 102));
                page.AllCamsBinding.Add(new QueryPanelItemViewModel("Yard", false, 103));
                page.UpdateViewModel(installation.EntityAgent, true);
                CollectionAssert.AreEqual(new[] { "Hall:True", "Yard:False" }, page.CamsExcludingSelectedCamBinding.Select(c => c.DisplayName + ":" + c.IsChecked));

                page.CamsExcludingSelectedCamBinding[0].IsChecked = false;
                page.SelectedCam = page.AllCamsBinding[2];

                page.UpdateEntity(installation.EntityAgent);
                Assert.AreEqual(Error.OK, installation.EntityAgent.SetEntity(accessPoint));
                LogOut();
                var saved = LogIn(server).EntityAgent.GetHeavyweightEntityByID<GenericAccessPoint>(75).ReturnValue;
                Assert.AreEqual(103, saved.CameraID);
                CollectionAssert.AreEqual(new[] { 103L }, saved.Cams);
            }
        }

        /// <summary>
        /// An access control device's default events page loaded again after Access granted (9893) left the device's
        /// events no longer ticks it, and the save stores the device without it.
        /// </summary>
        [Test]
        public void TheDeviceEventsPageLoadedAgainDropsAnEventTheDeviceNoLongerHas()
        {
            var device = new GenericAccessControl { EventIDs = { (EntityType)9892, (EntityType)9893 } };
            var page = new AccessControlDeviceEventsConfigPageViewModel { ConfigLayerViewModel = LayerHolding(device) };
            page.UpdateViewModel(null, true);
            Assert.IsTrue(page.RegisterAccessGranted);

            device.EventIDs.Remove((EntityType)9893);
            page.UpdateViewModel(null, true);
            page.UpdateEntity(null);

            Assert.IsFalse(page.RegisterAccessGranted);
            CollectionAssert.DoesNotContain(device.EventIDs, (EntityType)9893);
        }
    }
}
