using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Reflection;
using System.Text;
using System.Threading;
using CoreServerStandIn;
using Moq;
using NUnit.Framework;
using SolneDor.Base;
using SolneDor.BusinessLogic;
using SolneDor.BusinessLogic.HeavyweightEntities;
using SolneDor.BusinessLogic.JwtToken;
using SolneDor.Controls.ViewModels.Layers;
using SolneDor.Controls.ViewModels.LPR;
using SolneDor.Controls.ViewModels.Patrol;
using SolneDor.DataAccess;

namespace SolneDor.Controls.Tests
{
    /// <summary>
    /// The jobs of the counting, LPR, SIP and other views through 061's own code.
    /// </summary>
    public class MiscJobTests
    {
        [OneTimeSetUp]
        public void WithoutWpf()
        {
            // The CSV handler opens its progress window (see WpfUnderMono.cs) while it reads and writes; the patrol logs
            // in as the product whose client keeps no media image cache.
            ProductInfo.SetCurrentProduct(Product.Axis);
            SolneDor.BusinessLogic.Tests.WpfUnderMono.Resolve();
        }

        [TearDown]
        public void LogOut()
        {
            InstallationManager.GetInstance().GetInstallationIDs().ForEach(id => InstallationManager.GetInstance().Disconnect(id));
        }

        private static LprMasterData Plate(string text, string firstField, string lastField)
        {
            var plate = new LprMasterData(text) { EmailAction = "desk@site.example", ValidFrom = new DateTime(2024, 1, 1), ValidTill = new DateTime(2030, 1, 1) };
            plate.GenericFields[0] = firstField;
            plate.GenericFields[9] = lastField;
            return plate;
        }

        private static LPRMasterDataCsvHandler Handler(IRecognitionAgent agent)
        {
            var facade = new Mock<IInstallationFacade>();
            facade.Setup(f => f.EntityAgent).Returns(new Mock<IEntityAgent>().Object);
            facade.Setup(f => f.AuthAgent).Returns(new Mock<IAuthorizationAgent>().Object);
            // The constructor that takes the facade and the agent is the one the Guid constructor leads to.
            return (LPRMasterDataCsvHandler)Activator.CreateInstance(typeof(LPRMasterDataCsvHandler), BindingFlags.Instance | BindingFlags.NonPublic,
                null, new object[] { facade.Object, agent }, null);
        }

        private static string WaitForFile(string path, int lines)
        {
            for (int i = 0; i < 100; i++)
            {
                try
                {
                    var text = File.ReadAllText(path, Encoding.Unicode);
                    if (text.Split(new[] { Environment.NewLine }, StringSplitOptions.RemoveEmptyEntries).Length >= lines)
                        return text;
                }
                catch (IOException)
                {
                }
                Thread.Sleep(100);
            }
            Assert.Fail("The CSV file was not written.");
            return null;
        }

        [Test]
        public void TheMasterDataWrittenToACsvFileAreReadBackWithAllTheirFieldsAndAPlateMarkedForDeletionIsTrashed()
        {
            var path = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".csv");
            try
            {
                var agent = new Mock<IRecognitionAgent>();
                agent.Setup(a => a.LoadGenericFieldTitles()).Returns(new MethodResult<List<GenericDataFieldHeader>>(
                    Enumerable.Range(1, 10).Select(i => new GenericDataFieldHeader(i - 1, "Field" + i, false, false)).ToList()));
                var smith = Plate("AB-123", "Smith; Ltd", "tenth");
                smith.GenericFields[4] = "Gate+north";
                agent.Setup(a => a.GetAllLprMasterData()).Returns(new MethodResult<List<LprMasterData>>(new List<LprMasterData>
                    { smith, Plate("XY 9", "Jones", "") }));

                var writer = Handler(agent.Object);
                writer.Init(path);
                Assert.AreEqual(Error.OK, writer.Export());
                var written = WaitForFile(path, 3).Split(new[] { Environment.NewLine }, StringSplitOptions.RemoveEmptyEntries);
                Assert.AreEqual("LicencePlate;reserved;Group;Field1;Field2;Field3;Field4;Field5;Field6;Field7;Field8;Field9;Field10;" +
                                "AlwaysValid;ValidFrom;ValidTill;Email;EmailText;TimePattern;modify", written[0]);
                StringAssert.StartsWith("AB-123;;unknown;Smith+§ Ltd;;", written[1]);

                // The test marks XY 9 for deletion (modify -1) and reads the file back.
                File.WriteAllText(path, string.Join(Environment.NewLine, written[0], written[1], written[2].Substring(0, written[2].Length - 1) + "-1")
                                        + Environment.NewLine, Encoding.Unicode);
                var stored = new List<LprMasterData>();
                var trashed = new ManualResetEventSlim();
                agent.Setup(a => a.GetLprMasterData(null, It.IsAny<string>(), It.IsAny<int>())).Returns(new MethodResult<LprMasterData>((LprMasterData)null));
                agent.Setup(a => a.AddOrEditLprMasterData(null, It.IsAny<LprMasterData>())).Callback<IToken, LprMasterData>((token, data) => stored.Add(data)).Returns(Error.OK);
                agent.Setup(a => a.DeleteLprMasterData("XY 9")).Callback(trashed.Set).Returns(Error.OK);

                var reader = Handler(agent.Object);
                reader.Init(path);
                Assert.AreEqual(Error.OK, reader.Import());
                Assert.IsTrue(trashed.Wait(10000), "The plate marked for deletion was not trashed.");
                var first = stored.Single(data => data.LicensePlateText == "AB-123");
                Assert.AreEqual("Smith; Ltd", first.GenericFields[0]);
                Assert.AreEqual("tenth", first.GenericFields[9]);
                Assert.AreEqual("Gate+north", first.GenericFields[4]);
                Assert.AreEqual("desk@site.example", first.EmailAction);
                Assert.AreEqual(new DateTime(2030, 1, 1), first.ValidTill);
            }
            finally
            {
                File.Delete(path);
            }
        }
        private static VMSEntity Below(HeavyweightEntity entity, long logicalParent)
        {
            var vmsEntity = entity.ToVMSEntity();
            vmsEntity.LogicalParent = logicalParent;
            vmsEntity.PhysicalParent = -1;
            return vmsEntity;
        }

        /// <summary>
        /// A patrol shows each step's camera in the step's window, closing what the step before opened in that window;
        /// stopping the patrol closes what it opened last in each window.
        /// </summary>
        [Test]
        public void APatrolShowsEachStepInItsWindowInPlaceOfTheStepBeforeAndStoppingClosesWhatItOpened()
        {
            var server = new CoreServer();
            server.AddEntity(Below(new HeavyweightEntity((long)EntityID.LogicalRoot, "Site", EntityType.Installation, -1) { Enabled = true }, -1));
            server.AddEntity(Below(new HeavyweightEntity((long)EntityID.PhysicalRoot, "Devices", EntityType.PathDevices, -1) { Enabled = true }, -1));
            server.AddEntity(Below(new Profile { ID = 30, Name = "Operators", Type = EntityType.UserGroup, Enabled = true }, 0));
            server.AddUser(Below(new User { ID = 20, Name = "operator", Type = EntityType.User, Enabled = true, ProfileID = 30 }, 0), "secret");
            server.AddEntity(Below(new HeavyweightEntity(41, "Yard", EntityType.VideoInput, -1) { Enabled = true }, 0));
            server.AddEntity(Below(new HeavyweightEntity(42, "Gate", EntityType.VideoInput, -1) { Enabled = true }, 0));
            server.AddEntity(Below(new HeavyweightEntity(43, "Hall", EntityType.VideoInput, -1) { Enabled = true }, 0));
            server.Start(0);
            using (server)
            {
                var login = InstallationManager.GetInstance().Init(new ClientLoginInfo
                    { Host = IPAddress.Loopback.ToString(), Port = server.Port, User = "operator", Password = "secret" });
                Assert.AreEqual(Error.OK, login.Result);
                var site = login.ReturnValue;

                var calls = new List<string>();
                var shown = new SemaphoreSlim(0);
                var display = new Mock<IDisplayHandler>();
                display.Setup(d => d.GetAllOpenGridLayers()).Returns(new IGridLayerViewModel[0]);
                display.Setup(d => d.ShowGridLayer(site, It.IsAny<long>(), It.IsAny<int>()))
                       .Callback<Guid, long, int>((id, entity, window) => { calls.Add("show " + entity + " in " + window); shown.Release(); });
                display.Setup(d => d.RemoveAndDisposeGridLayer(site, It.IsAny<long>())).Callback<Guid, long>((id, entity) => calls.Add("close " + entity));

                var steps = new PatrolStepHandler(InstallationManager.GetInstance(), new TaskAsynchronizer(), display.Object);
                foreach (var step in new[] { new PatrolCameraEntry { CameraID = 41, Window = 0 }, new PatrolCameraEntry { CameraID = 42, Window = 0 },
                                             new PatrolCameraEntry { CameraID = 43, Window = 1 } })
                {
                    steps.Handle(site, step);
                    Assert.IsTrue(shown.Wait(10000), "The patrol step was not shown.");
                }
                steps.PatrolStopped(site);

                CollectionAssert.AreEqual(new[] { "show 41 in 0", "close 41", "show 42 in 0", "show 43 in 1", "close 42", "close 43" }, calls);
            }
        }

        /// <summary>
        /// An error box (a refused login's among them) offers its OK button, which answers OK, under the error caption and
        /// icon; an info box gets the info caption and icon. The view models are those VmsDialogs.ShowMessageBox makes of
        /// ShowError's and ShowInfo's buttons and image.
        /// </summary>
        [Test]
        public void AnErrorBoxOffersItsOkButtonAndAnInfoBoxItsCaptionAndIcon()
        {
            var error = new VmsDialogViewModel(string.Empty, string.Empty, "Login refused", string.Empty, VmsDialogButtons.OkOnly, VmsDialogImage.Error);
            Assert.IsTrue(error.AgreeCommandVisible);
            Assert.AreEqual(TextResources.Resource1.ButtonOK, error.AgreeCommandCaption);
            error.AgreeCommand.Execute(null);
            Assert.AreEqual(VmsDialogResult.OK, error.Result);
            Assert.AreEqual(TextResources.Resource1.Common_Caption_Error, error.Caption);
            StringAssert.EndsWith("dialog_error.png", error.ImageSource);

            var info = new VmsDialogViewModel(string.Empty, "No data", string.Empty, string.Empty, VmsDialogButtons.OkOnly, VmsDialogImage.Information);
            Assert.IsTrue(info.AgreeCommandVisible);
            Assert.AreEqual(TextResources.Resource1.Common_Caption_Info, info.Caption);
            StringAssert.EndsWith("dialog_info.png", info.ImageSource);
        }

        /// <summary>
        /// Toasts open at the same time stack upwards from the bottom of the screen, each resting on the one below it.
        /// </summary>
        [Test]
        public void OpenToastsStackEachAboveTheOneBelow()
        {
            var toasts = new[] { new ToastMessageViewModel(), new ToastMessageViewModel(), new ToastMessageViewModel() };
            toasts[0].WindowHeight = 80;
            toasts[1].WindowHeight = 60;
            toasts[2].WindowHeight = 100;
            var manager = ToastMessageManager.Instance;
            try
            {
                manager.ToastMessages.AddRange(toasts);
                manager.UpdateAnimationBounds(new System.Windows.Rect(0, 0, 1280, 1000));

                // Each toast rests 5 above the top of the one below it.
                Assert.AreEqual(1000 - 80 - 5, toasts[0].FlyInToTop);
                Assert.AreEqual(1000 - 80 - 60 - 5, toasts[1].FlyInToTop);
                Assert.AreEqual(1000 - 80 - 60 - 100 - 5, toasts[2].FlyInToTop);
            }
            finally
            {
                manager.Dispose();
            }
        }

        /// <summary>
        /// Recording thresholds loaded from a camera management and stored back without an edit keep their values.
        /// </summary>
        [Test]
        public void ThresholdsStoredBackWithoutAnEditKeepTheirValues()
        {
            var stored = new CameraManagement();
            stored.Thresholds.Enabled = true;
            stored.Thresholds.MaximumPacketLossMilliPercentage = 1234;
            stored.Thresholds.StandardRecordingMilliFpsDelta = 1001;
            stored.Thresholds.AlarmRecordingMilliFpsDelta = 2500;
            stored.Thresholds.MDBStatisticsNotificationsTimeRange = TimeRange.OneWeek.ToMilliseconds();
            var thresholds = new SolneDor.Controls.ViewModels.DeviceManagementThresholdsViewModel();
            thresholds.UpdateViewModel(stored);

            var saved = new CameraManagement();
            thresholds.UpdateEntity(saved);

            Assert.AreEqual(1234, saved.Thresholds.MaximumPacketLossMilliPercentage);
            Assert.AreEqual(1001, saved.Thresholds.StandardRecordingMilliFpsDelta);
            Assert.AreEqual(2500, saved.Thresholds.AlarmRecordingMilliFpsDelta);
        }

        /// <summary>
        /// A box whose only button is No shows that button's caption and answers No when it is pressed.
        /// </summary>
        [Test]
        public void ABoxWithOnlyTheNoButtonLabelsItAndAnswersNo()
        {
            var dialog = new VmsDialogViewModel(string.Empty, "Keep the recording?", string.Empty, string.Empty, VmsDialogButtons.DISAGREE, VmsDialogImage.Question);
            Assert.IsTrue(dialog.DisagreeCommandVisible);
            Assert.AreEqual(TextResources.Resource1.ButtonNo, dialog.DisagreeCommandCaption);
            dialog.DisagreeCommand.Execute(null);
            Assert.AreEqual(VmsDialogResult.NO, dialog.Result);
        }

        /// <summary>
        /// A table column hidden by its stored width of 0 and then given a width of 150 is shown 150 wide, and that is the
        /// width stored back.
        /// </summary>
        [Test]
        public void AHiddenTableColumnGivenAWidthIsShownAndStoredThatWide()
        {
            var columns = new ColumnInfosViewModel();
            columns.InitColumnWidth(2, new[] { 0, 120 }, new[] { 100, 100 });
            Assert.IsFalse(columns.ColumnInfo01.Visible);

            columns.ColumnInfo01.Width = 150;

            Assert.IsTrue(columns.ColumnInfo01.Visible);
            CollectionAssert.AreEqual(new[] { 150, 120 }, columns.GetWidths());
        }

        /// <summary>
        /// Push-to-talk turned off while its tile had no stream lets the tile go, so the next camera made active, one with
        /// an audio output, enables the push-to-talk button.
        /// </summary>
        [Test]
        public void PushToTalkTurnedOffOnATileWithoutAStreamFollowsTheNextActiveCamera()
        {
            var audio = new AudioSettingsViewModel();
            var tile = new SolneDor.Media.GridObjects.CameraGridObjectImpl(new HeavyweightEntity(42, "Gate", EntityType.VideoInput, -1));
            var speaker = new VideoSourceEntity { ID = 43, Name = "Hall", AudioOutEnabled = true };
            var hall = new Mock<IMediaAgent>();
            hall.Setup(agent => agent.Ent).Returns(speaker);
            hall.Setup(agent => agent.VideoSourceEntity).Returns(speaker);
            try
            {
                // The microphone stand-in finds no device, so the test hands push-to-talk the tile it talks to.
                audio.MicrophoneEnabled = true;
                audio.CurrentMicrophoneFocusCameraGridObject = tile;
                audio.MicrophoneEnabled = false;

                SolneDor.BusinessLogic.PTZ.PTZManagerFactory.GetInstance().RegisterActiveCamera(hall.Object);

                Assert.IsTrue(audio.PushToTalkButtonIsEnabled);
            }
            finally
            {
                // The tile stays undisposed: its Dispose reaches its WPF render view, which Mono lacks.
                SolneDor.BusinessLogic.PTZ.PTZManagerFactory.GetInstance().DeregisterActiveCamera();
                audio.Dispose();
            }
        }
    }
}
