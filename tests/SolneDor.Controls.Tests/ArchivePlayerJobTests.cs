using Moq;
using NUnit.Framework;
using SolneDor.Base;
using SolneDor.BusinessLogic;
using SolneDor.Controls.Archive;
using SolneDor.Controls.ViewModels.ArchiveMode;
using SolneDor.Media.GridObjects;

namespace SolneDor.Controls.Tests
{
    /// <summary>
    /// The main window's archive player, which the start sets over the archive controller (the time lines themselves are
    /// WPF panels, so a time line here is a mock made by the player's factory).
    /// </summary>
    public class ArchivePlayerJobTests : CoreStandInJobTests
    {
        /// <summary>
        /// The player shows a time line for each tile its controller plays, its goto, play and pause reach the tile, and a
        /// tile let go takes its time line with it.
        /// </summary>
        [Test]
        public void ThePlayerPlaysAndPausesTheTilesOfItsController()
        {
            IArchiveController controller = new ArchiveControllerEx(new GridObjectManagerImpl());
            var timeLines = new Mock<IArchiveMediaSourceViewModelFactory>();
            timeLines.Setup(f => f.Create(It.IsAny<IArchiveGridObject>(), It.IsAny<IDispatcherWrapper>()))
                .Returns((IArchiveGridObject archiveTile, IDispatcherWrapper dispatcher) => Mock.Of<IArchiveMediaSourceViewModel>(s => s.ArchiveGridObject == archiveTile));
            var player = new ArchivePlayerViewModelImpl(null, controller, timeLines.Object);
            var tile = new Mock<IAudioGridObject>();
            tile.Setup(t => t.GridObjectID).Returns(1);
            tile.Setup(t => t.EntityID).Returns(51);
            tile.Setup(t => t.Entity).Returns(new HeavyweightEntity(51, "Yard", EntityType.VideoInput, -1));

            controller.GetGridObjectManager().Register(tile.Object);
            Assert.AreEqual(1, player.VisibleMediaSources.Count);
            Assert.AreEqual(51, player.VisibleMediaSources[0].ArchiveGridObject.EntityID);

            player.Goto(1700000000000);
            player.PlayForward();
            Assert.AreEqual(1f, player.Speed);
            tile.VerifySet(t => t.Speed = 1f);
            tile.Verify(t => t.Play(1700000000000));

            tile.Invocations.Clear();
            player.Pause();
            tile.Verify(t => t.Pause());
            tile.VerifySet(t => t.Speed = 0f);

            var timeLine = Mock.Get(player.VisibleMediaSources[0]);
            controller.GetGridObjectManager().Deregister(tile.Object);
            CollectionAssert.IsEmpty(player.VisibleMediaSources);
            timeLine.Verify(s => s.Dispose());
        }
    }
}
