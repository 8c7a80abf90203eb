using System;
using System.Threading;
using System.Threading.Tasks;
using Moq;
using Moq.Protected;
using NUnit.Framework;
using SolneDor.Base;
using SolneDor.BusinessLogic;
using SolneDor.BusinessLogic.HeavyweightEntities;
using SolneDor.Controls.ViewModels.Configuration;
using SolneDor.DataAccess;

namespace SolneDor.ConfigurationUI.Tests
{
    /// <summary>The host page's service location.</summary>
    public class HostInfoPageJobTests : CoreStandInJobTests
    {
        private const EntityType Encoder = (EntityType)200901L;

        /// <summary>Runs what is posted to it at once, on the thread that posts it.</summary>
        private class InlineContext : SynchronizationContext
        {
            public override void Post(SendOrPostCallback d, object state) => d(state);
        }

        /// <summary>
        /// When locating the device's service fails with an exception, the host page keeps the unknown host, offers
        /// to delete the device, and a later edit on it marks the layer modified again. The locate task and its
        /// callback run at once on the page's thread; Moq derives the page at run time, as a page type in this
        /// assembly would not load before the WPF stand-ins are registered.
        /// </summary>
        [Test]
        public void AFailedLocateLeavesTheHostUnknownOffersDeleteAndLaterEditsCount()
        {
            // The page's thread has its dispatcher, as the program's UI thread has.
            Assert.IsNotNull(System.Windows.Threading.Dispatcher.CurrentDispatcher);
            var agent = new Mock<IEntityAgent>();
            agent.Setup(a => a.LocateService(It.IsAny<long>(), It.IsAny<VmsTimeout>())).Throws(new TimeoutException("core service unreachable"));
            var layer = new Mock<IConfigLayerViewModel>();
            layer.Setup(l => l.LightweightEntity).Returns(new LightweightEntity(Guid.Empty, 40, "Gate", Encoder));
            var page = new Mock<HostInfoConfigPageViewModel> { CallBase = true };
            page.Protected().Setup<IEntityAgent>("EntityAgent").Returns(agent.Object);
            page.Object.ConfigLayerViewModel = layer.Object;

            var previous = SynchronizationContext.Current;
            SynchronizationContext.SetSynchronizationContext(new InlineContext());
            try
            {
                Task.Factory.StartNew(() => page.Object.UpdateViewModel(agent.Object, true), CancellationToken.None,
                                      TaskCreationOptions.None, TaskScheduler.FromCurrentSynchronizationContext()).Wait();
            }
            finally
            {
                SynchronizationContext.SetSynchronizationContext(previous);
            }

            agent.Verify(a => a.LocateService(40, It.IsAny<VmsTimeout>()));
            Assert.AreEqual(TextResources.Resource1.Unknown, page.Object.HostInfo);
            Assert.IsTrue(page.Object.DeleteCommand.CanExecute(null));
            page.Object.IsEnabled = !page.Object.IsEnabled;
            layer.VerifySet(l => l.IsModified = true);
        }
    }
}
