using System;
using System.Linq;
using System.Windows.Forms;
using NUnit.Framework;
using VideoOS.Platform.Client;
using VideoPlusInterface;
using VPlusMilestoneImp;

namespace VPlusMilestoneImp.Tests
{
    /// <summary>Login, logout and video panel of the provider, against the recording server stand-in's 127.0.0.1.</summary>
    [TestFixture, NonParallelizable]
    public class MilestoneProviderTests
    {
        const string Entrance = "7f6c1d10-0000-4000-8000-000000000001";

        [Test]
        public void AWrongPasswordIsRefusedAndTheRightOneThenLogsIn()
        {
            var provider = new MilestoneProvider();
            provider.Initialize();
            Assert.That(provider.Login("NVR1", "127.0.0.1", "admin", "wrong", "", "Basic"), Is.False);
            Assert.That(provider.Login("NVR1", "127.0.0.1", "admin", "admin", "", "Basic"), Is.True);
            try
            {
                provider.FetchCamerasFromServer("NVR1");
                Assert.That(provider.ConnectionCameraNames["NVR1"].Values, Is.EquivalentTo(new[] { "Entrance", "Parking" }));
                Assert.That(provider.GetCameraPresets(Entrance).Values, Is.EquivalentTo(new[] { "Door", "Hall" }));
                Assert.That(provider.HasMicrophone(Entrance), Is.True);
                Assert.That(provider.GenerateVideoPanel("no such camera"), Is.Null);
            }
            finally
            {
                Assert.That(provider.Logout("NVR1"), Is.True);
            }
            Assert.That(provider.ConnectionCameraNames, Is.Empty);
        }

        [Test]
        public void ASecondLoginToTheSameHostIsRefusedAndRemovesTheServerItShares()
        {
            var provider = new MilestoneProvider();
            provider.Initialize();
            Assert.That(provider.Login("NVR1", "127.0.0.1", "admin", "admin", "", "Basic"), Is.True);
            Assert.That(provider.Login("NVR2", "127.0.0.1", "admin", "admin", "", "Basic"), Is.False);
            Assert.That(provider.FetchCamerasFromServer("NVR1"), Is.Null);
        }

        [Test]
        public void AConnectionWhoseCamerasWereNotFetchedLogsOutAndLeavesTheOtherAsItWas()
        {
            var provider = new MilestoneProvider();
            provider.Initialize();
            Assert.That(provider.Login("NVR1", "127.0.0.1", "admin", "admin", "", "Basic"), Is.True);
            Assert.That(provider.Logout("NVR1"), Is.True);
            // Logged out and released, so the same host logs in again.
            Assert.That(provider.Login("NVR1", "127.0.0.1", "admin", "admin", "", "Basic"), Is.True);
            try
            {
                provider.FetchCamerasFromServer("NVR1");
                // No recording server stands at 127.0.0.2.
                Assert.That(provider.Login("NVR2", "127.0.0.2", "admin", "admin", "", "Basic"), Is.False);
                Assert.That(provider.Logout("NVR2"), Is.True);
                bool recording = false, linked = false;
                provider.GetCameraStatus(Entrance, ref recording, ref linked);
                Assert.That(linked, Is.True);
                Assert.That(provider.GetCameraPresets(Entrance).Values, Is.EquivalentTo(new[] { "Door", "Hall" }));
            }
            finally
            {
                Assert.That(provider.Logout("NVR1"), Is.True);
            }
        }

        [Test]
        public void PlaybackFromATimeRunsAtTheRequestedSpeed()
        {
            var provider = new MilestoneProvider();
            provider.Initialize();
            Assert.That(provider.Login("NVR1", "127.0.0.1", "admin", "admin", "", "Basic"), Is.True);
            try
            {
                provider.FetchCamerasFromServer("NVR1");
                IVideoPanel panel = provider.GenerateVideoPanel(Entrance);
                var container = new UserControl { Width = 400, Height = 300 };
                panel.AssignUserControlContainer(container);
                panel.AssignCamera(Entrance);
                panel.Playback(new DateTime(2024, 1, 1, 10, 0, 0), 2.0);
                Assert.That(container.Controls.OfType<ImageViewerControl>().Single().DisplayedText, Is.EqualTo("Entrance PLAYBACK 2024-01-01 10:00:00 x2"));
                panel.Close();
            }
            finally
            {
                Assert.That(provider.Logout("NVR1"), Is.True);
            }
        }
    }
}
