using System;
using System.Linq;
using System.Runtime.Serialization;
using CoreServerStandIn;
using Moq;
using NUnit.Framework;
using SolneDor.Base;
using SolneDor.BusinessLogic.HeavyweightEntities;
using SolneDor.BusinessLogic;
using SolneDor.Controls.Archive;
using SolneDor.Controls.ViewModels;
using SolneDor.Media.GridObjects;

namespace SolneDor.Controls.Tests
{
    /// <summary>
    /// What the client's start (079's App) sets on the application view model and the modes its callers change to, as far
    /// as their code loads under Mono: the archive controller over the archive tiles of the mode's layers, the export
    /// designer's mode change, the side windows it opens again and the place the windows come back to.
    /// </summary>
    public class StartJobTests : CoreStandInJobTests
    {
        /// <summary>
        /// The export designer announces its own mode (DisplayMode.Export) and asks for the comment first where the user
        /// must comment the archive, as the mode change to the archive does.
        /// </summary>
        [Test]
        public void TheExportDesignerAsksForACommentWhereTheUserMustCommentTheArchive()
        {
            var server = NewSite();
            server.AddUser(Below(new User { ID = 20, Name = "auditor", Type = EntityType.User, Enabled = true, ProfileID = 30, CommentNecessaryForArchiveMode = true }, 0), "secret");
            server.Start(0);
            using (server)
            {
                LogIn(server, "auditor");
                var comments = new ChangeModeCommentProvider(InstallationManager.GetInstance(), null, null);
                Assert.IsTrue(comments.IsUserCommentRequired(DisplayMode.Export));
                Assert.IsTrue(comments.IsUserCommentRequired(DisplayMode.Archive));
            }
        }

        private static Mock<IAudioGridObject> Tile(long gridObjectID, long entityID)
        {
            var tile = new Mock<IAudioGridObject>();
            tile.Setup(t => t.GridObjectID).Returns(gridObjectID);
            tile.Setup(t => t.EntityID).Returns(entityID);
            tile.Setup(t => t.Entity).Returns(new HeavyweightEntity(entityID, "Source " + entityID, EntityType.VideoInput, -1));
            tile.SetupProperty(t => t.IsSelected);
            return tile;
        }

        /// <summary>
        /// The archive controller the start sets plays every archive tile that the layers of its mode register (here two
        /// audio sources): the first leads until the user selects another, and a tile that deregisters is let go.
        /// </summary>
        [Test]
        public void TheArchiveControllerOfTheStartFollowsEveryTileItsLayersRegister()
        {
            IArchiveController controller = new ArchiveControllerEx(new GridObjectManagerImpl());
            var manager = controller.GetGridObjectManager();
            var yard = Tile(1, 51);
            var gate = Tile(2, 52);

            manager.Register(yard.Object);
            manager.Register(gate.Object);
            CollectionAssert.AreEqual(new[] { 51L, 52L }, manager.HandledGridObjects().Select(tile => tile.EntityID));
            Assert.AreEqual(51, controller.SelectedCamID);
            // The user selects the gate's tile.
            yard.Object.IsSelected = false;
            gate.Object.IsSelected = true;
            Assert.AreEqual(52, controller.SelectedCamID);

            manager.Deregister(yard.Object);
            CollectionAssert.AreEqual(new[] { 52L }, manager.HandledGridObjects().Select(tile => tile.EntityID));
            Assert.AreEqual(52, controller.SelectedCamID);
            manager.Deregister(gate.Object);
            Assert.AreEqual(-1, controller.SelectedCamID);
        }

        /// <summary>
        /// A side window left open is written into the client configuration as the client closes and taken back visible
        /// by the window that the next start creates for it, which the start then opens (ApplicationViewModel.Init).
        /// The application view model can't be created under Mono (its dispatcher wrapper names a WindowsBase type Mono
        /// lacks); the windows' configuration wizard only follows its changes, so an empty one stands for it.
        /// </summary>
        [Test]
        public void ASideWindowLeftOpenComesBackVisible()
        {
            ApplicationViewModel.ViewModel = (ApplicationViewModel)FormatterServices.GetUninitializedObject(typeof(ApplicationViewModel));
            try
            {
                var configuration = new Base.Configuration.Configuration();
                using (var leftOpen = new VmsWindowViewModel(2) { Visible = true })
                {
                    leftOpen.UpdateConfiguration(configuration);
                }
                using (var nextStart = new VmsWindowViewModel(2))
                {
                    nextStart.Init(configuration);
                    Assert.IsTrue(nextStart.Visible);
                }
            }
            finally
            {
                ApplicationViewModel.ViewModel = null;
            }
        }

        /// <summary>
        /// Full screen (F10, an alarm's layer action) maximises the window; the window, maximised, gives its view model
        /// the screen's place, but the client stores the place before full screen and the window gets it back after.
        /// </summary>
        [Test]
        public void FullScreenKeepsTheWindowsPlace()
        {
            ApplicationViewModel.ViewModel = (ApplicationViewModel)FormatterServices.GetUninitializedObject(typeof(ApplicationViewModel));
            try
            {
                var configuration = new Base.Configuration.Configuration();
                using (var window = new VmsWindowViewModel(2) { Left = 100, Top = 50, Width = 640, Height = 480 })
                {
                    window.ToggleFullScreenMode();
                    Assert.AreEqual(System.Windows.WindowState.Maximized, window.WindowState);
                    window.Left = window.Top = 0;
                    window.Width = 1920;
                    window.Height = 1080;
                    window.UpdateConfiguration(configuration);
                    var stored = configuration.Windows.Single();
                    Assert.AreEqual(new[] { 100, 50, 640, 480, (int)System.Windows.WindowState.Normal }, new[] { stored.Left, stored.Top, stored.Width, stored.Height, stored.WindowState });
                    Assert.IsTrue(stored.FullScreen);
                    window.ToggleFullScreenMode();
                    Assert.AreEqual(new double[] { 100, 50, 640, 480 }, new[] { window.Left, window.Top, window.Width, window.Height });
                    Assert.AreEqual(System.Windows.WindowState.Normal, window.WindowState);
                }
            }
            finally
            {
                ApplicationViewModel.ViewModel = null;
            }
        }
    }
}
