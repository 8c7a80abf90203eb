using System.Globalization;
using System.Xml;
using NUnit.Framework;
using OcularisNet.Messages.Analytics.Mate;
using OcularisNet.Messages.VideoWall;
using OcularisNet.Messages.VideoWall.Server;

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

        [Test]
        public void ALayoutsFractionalCoordinatesReadTheSameUnderADecimalCommaCulture()
        {
            const string layout = "<eltarel_layout><viewports><viewport id=\"1\" x=\"0.5\" y=\"0\" x2=\"1\" y2=\"0.25\" push=\"no\" hotspot=\"no\">" +
                "<url>u</url><label>Gate</label></viewport></viewports><webpages><webpage id=\"2\" x=\"0\" y=\"0.5\" x2=\"0.5\" y2=\"1\"/></webpages></eltarel_layout>";
            var doc = new XmlDocument();
            doc.LoadXml(layout);
            var culture = CultureInfo.CurrentCulture;
            CultureInfo.CurrentCulture = new CultureInfo("de-DE");
            try
            {
                var panel = VideoWallPanel.FromEltarelLayout(layout);
                var monitor = Monitor.FromEltarelLayout(1, doc);
                Assert.AreEqual(new[] { .5f, .25f, .5f }, new[] { panel._viewports[0]._x, panel._viewports[0]._y2, panel._viewports[1]._y });
                Assert.AreEqual(new[] { .5f, .25f, .5f }, new[] { monitor._viewPorts[0]._x, monitor._viewPorts[0]._y2, monitor._viewPorts[1]._y });
            }
            finally
            {
                CultureInfo.CurrentCulture = culture;
            }
        }
    }
}
