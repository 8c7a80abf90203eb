using NUnit.Framework;
using OcularisNet.Messages.Analytics.Mate;

namespace OcularisNet.Tests
{
    public class MessageTextTests
    {
        [Test]
        public void AMateOverlayKeepsACameraNameWithMarkupCharacters()
        {
            var overlay = new MateOverlay { CameraName = "Gate <North> & Yard" };
            Assert.AreEqual("Gate <North> & Yard", MateOverlay.FromString(overlay.ToString()).CameraName);
        }
    }
}
