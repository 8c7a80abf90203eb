using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Threading.Tasks;
using CoreServerStandIn;
using Lanratra.Export.Contract.Interfaces;
using Lanratra.Media.Contract.DataClasses;
using Lanratra.Media.Contract.Enums;
using Lanratra.Media.Contract.Exception;
using Lanratra.Media.Contract.Interfaces;
using Moq;
using NUnit.Framework;
using SolneDor.Base;
using SolneDor.BusinessLogic;
using SolneDor.BusinessLogic.HeavyweightEntities;
using SolneDor.DataAccess;
using SolneDor.Media.Adapter.Export;
using SolneDor.Media.Adapter.Helper;

namespace SolneDor.Media.Adapter.Tests
{
    [TestFixture]
    public class ExportTests
    {
        [OneTimeSetUp]
        public void WithoutWpf()
        {
            // The product whose client keeps no media image cache (a WPF one).
            ProductInfo.SetCurrentProduct(Product.Axis);
            BusinessLogic.Tests.WpfUnderMono.Resolve();
        }

        /// <summary>
        /// The AVI exporter's queue runs one export at a time here: a cancelled queued export is cancelled without ever
        /// starting, a cancelled running one ends as aborted by the user, and one that reported an error ends as a
        /// failed AVI write.
        /// </summary>
        [Test]
        public void ExportQueueCancelsQueuedAndRunningExportsAndReportsHowEachEnded()
        {
            IAviExportWorkerQueue queue = new AviExportWorkerQueue(1);
            var endings = new List<ErrorCode>();
            var running = new TaskCompletionSource<bool>();
            var first = new Mock<IExportHandler>();
            first.Setup(h => h.StartAsync()).Returns(running.Task);
            var second = new Mock<IExportHandler>();
            var firstId = queue.Add(first.Object, null, endings.Add);
            var secondId = queue.Add(second.Object, null, endings.Add);

            queue.Cancel(secondId);
            second.Verify(h => h.Cancel());
            second.Verify(h => h.StartAsync(), Times.Never);

            queue.Cancel(firstId);
            first.Verify(h => h.Cancel());
            first.Setup(h => h.IsCanceled()).Returns(true);
            running.SetResult(true);
            Assert.That(() => endings, Is.EqualTo(new[] { ErrorCode.UserInputDataAbortedByUser }).After(5000, 20));

            Action<IExportSummary> statusChanged = null;
            var failing = new Mock<IExportHandler>();
            failing.SetupSet(h => h.StatusChanged = It.IsAny<Action<IExportSummary>>()).Callback<Action<IExportSummary>>(a => statusChanged = a);
            failing.Setup(h => h.StartAsync()).Returns(() =>
            {
                statusChanged(Mock.Of<IExportSummary>(s => s.Exception == new ExportException("disk full")));
                return Task.CompletedTask;
            });
            queue.Add(failing.Object, null, endings.Add);
            Assert.That(() => endings, Is.EqualTo(new[] { ErrorCode.UserInputDataAbortedByUser, ErrorCode.MediaExportErrorAviFileWrite }).After(5000, 20));
        }

        /// <summary>An export whose task fails without a status update carrying the error ends as a failed AVI write.</summary>
        [Test]
        public void ExportWhoseTaskFailsEndsAsFailedAviWrite()
        {
            var ended = new TaskCompletionSource<ErrorCode>();
            var handler = new Mock<IExportHandler>();
            handler.Setup(h => h.StartAsync()).Returns(Task.FromException(new IOException("disk full")));
            new AviExportAdapter(handler.Object, null, ended.SetResult).Start();
            Assert.IsTrue(ended.Task.Wait(5000));
            Assert.AreEqual(ErrorCode.MediaExportErrorAviFileWrite, ended.Task.Result);
        }

        /// <summary>
        /// The export file as the user's profile allows it: under an enforced export folder a relative name stays a path
        /// inside it and any other is cut to its file name there (which the exporter goes on with); an enforced folder
        /// that is not set, or a user kept to the default password, may not export.
        /// </summary>
        [Test]
        public void ExportFileFollowsTheProfilesExportFolderRules()
        {
            var profile = new Profile();
            var facade = Mock.Of<IInstallationFacade>(f => f.CurrentUserProfile == profile);
            var validator = new ClientSideExportValidator(Mock.Of<IInstallationRepository>(r => r.GetInstallationFacade(It.IsAny<Guid>()) == facade));
            var folder = Path.Combine(Path.GetTempPath(), "exports");
            var absolute = Path.Combine(Path.GetTempPath(), "a.avi");
            (ErrorCode, string) Validate(string file)
            {
                var result = validator.ValidateDefaultSettings(Guid.Empty, null, file);
                return (result.Result.Code, result.ReturnValue);
            }

            Assert.That(Validate(absolute), Is.EqualTo((Error.OK.Code, absolute)));

            profile.EnforceDefaultClientSideExportPath = true;
            Assert.That(Validate("a.avi").Item1, Is.EqualTo(ErrorCode.MediaExportDefaultClientSideExportPathNotSet));

            profile.DefaultClientSideExportPath = folder;
            Assert.That(Validate(@"cam1\a.avi"), Is.EqualTo((Error.OK.Code, Path.Combine(folder, @"cam1\a.avi"))));
            Assert.That(Validate(absolute), Is.EqualTo((ErrorCode.MediaExportFilenameMustBeRelative, Path.Combine(folder, "a.avi"))));

            profile.EnforceDefaultPassword = true;
            Assert.That(Validate("a.avi").Item1, Is.EqualTo(ErrorCode.AuthorizationFailedForUserAction));
        }

        /// <summary>
        /// The export's frame parser hands back what it parsed: a media frame is a value, so the parse of the copy it
        /// takes out of the export frame is kept only when the parsed frame replaces the one handed in.
        /// </summary>
        [Test]
        public void FrameParserHandsBackTheParsedFrame()
        {
            IExportMediaFrame frame = new ExportMediaFrame(new MediaFrame(new byte[] { 9, 8, 7 }, 1000, FrameType.MediaGopEnd));

            Assert.That(new MediaFrameParserWrapper().ParseMediaFrameHeader(ref frame), Is.True);
            Assert.That(frame.MediaFrameDataArraySegment.Count, Is.EqualTo(1));
        }

        /// <summary>
        /// The archive frames of an export reach the exporter with their kind: a key frame as a key frame, the frames that
        /// depend on it as such, audio as audio.
        /// </summary>
        [Test]
        public void ExportFramesKeepTheirKind()
        {
            ExportFrameType Kind(FrameType type) => new ExportMediaFrame(new MediaFrame(new byte[] { 1 }, 1000, type)).FrameType;

            Assert.That(Kind(FrameType.VideoIFrame), Is.EqualTo(ExportFrameType.VideoIFrame));
            Assert.That(Kind(FrameType.VideoGopIFrame), Is.EqualTo(ExportFrameType.VideoIFrame));
            Assert.That(Kind(FrameType.VideoPFrame), Is.EqualTo(ExportFrameType.VideoPFrame));
            Assert.That(Kind(FrameType.AudioFrame), Is.EqualTo(ExportFrameType.Audio));
        }

        /// <summary>
        /// A manual export's start reaches the core server as the requesting user's export event on the camera; its
        /// failure (with the host's error code, which the export contract hands on as an Enum) goes only to servers of
        /// 7.5 or later, and the stand-in is older.
        /// </summary>
        [Test]
        public void ExportEventAgentAnnouncesTheUsersExportToTheServer()
        {
            using (var server = new CoreServer())
            {
                VMSEntity Below(HeavyweightEntity entity, long parent, long physicalParent = -1)
                {
                    var vmsEntity = entity.ToVMSEntity();
                    vmsEntity.LogicalParent = parent;
                    vmsEntity.PhysicalParent = physicalParent;
                    return vmsEntity;
                }
                server.AddEntity(Below(new HeavyweightEntity((long)EntityID.LogicalRoot, "Site", EntityType.Installation, -1) { Enabled = true }, -1));
                server.AddEntity(Below(new HeavyweightEntity((long)EntityID.PhysicalRoot, "Devices", EntityType.PathDevices, -1) { Enabled = true }, -1));
                server.AddEntity(Below(new Profile { ID = 30, Name = "Operators", Type = EntityType.UserGroup, Enabled = true }, 0));
                server.AddUser(Below(new User { ID = 20, Name = "operator", Type = EntityType.User, Enabled = true, ProfileID = 30 }, 0), "secret");
                server.AddEntity(Below(new VideoServerEntity { ID = 40, Name = "Encoder", Type = EntityType.VideoServer, Enabled = true }, 0, 1));
                server.AddEntity(Below(new VideoSourceEntity { ID = 41, Name = "Gate", Type = EntityType.VideoInput, Enabled = true }, 0, 40));
                server.SetParentType(EntityType.VideoInput, EntityType.VideoSource);
                server.SetParentType(EntityType.VideoSource, EntityType.Camera);
                server.Start(0);
                var manager = InstallationManager.GetInstance();
                var login = manager.Init(new ClientLoginInfo { Host = IPAddress.Loopback.ToString(), Port = server.Port, User = "operator", Password = "secret" });
                try
                {
                    var agent = new ExportEventAgent(manager.GetInstallationFacade(login.ReturnValue).TokenAgent.Token);
                    var exportEvent = new ExportEvent(new CameraIdentifier(41, "Gate", login.ReturnValue), new DateTime(2024, 5, 1, 8, 0, 0), new DateTime(2024, 5, 1, 8, 5, 0), "gate.avi");

                    agent.AnnounceExportStart(exportEvent);
                    agent.AnnounceExportFailure(exportEvent, ErrorCode.MediaExportErrorAviFileWrite);

                    Assert.That(server.Events.Where(e => e.SourceID == 41 && e.CauseID == 20).Select(e => e.Type),
                        Is.EqualTo(new[] { EventType.VideoSourceUserExportSequenceStart }));
                }
                finally
                {
                    manager.Disconnect(login.ReturnValue);
                }
            }
        }
    }
}
