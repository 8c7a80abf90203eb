using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Xml.Linq;
using NUnit.Framework;
using SolneDor.Base;
using SolneDor.VersatileApplicationBase.LicensePlateAndContainerRecognition;
using SolneDor.VersatileApplicationBase.LprExport;
using SolneDor.VersatileApplicationBase.VaCommon;

namespace SolneDor.VersatileApplicationBase.Tests
{
    /// <summary>
    /// The LPR module: the readings of one trigger are reduced to one plate, and a found plate's e-mail text gets the
    /// plate's data; no engine runs without the plate-reading engine's licence.
    /// </summary>
    [TestFixture]
    public class LprTests
    {
        private static LPObjectCollection Readings(params (string Text, CountryCode Country)[] readings)
        {
            var collection = new LPObjectCollection();
            foreach (var reading in readings)
            {
                collection.Add(new LPObject(reading.Text, 80, 1000, reading.Country));
            }
            collection.Calculate();
            return collection;
        }

        [Test]
        public void TheMostFrequentReadingWinsATieKeepsTheEarlierOneAndACountryBeatsNone()
        {
            var majority = Readings(("B AB 123", CountryCode.GERMANY), ("8 AB 123", CountryCode.GERMANY), ("8 AB 123", CountryCode.GERMANY));
            Assert.AreEqual("8 AB 123", majority[majority.Most].Text);
            Assert.AreEqual(2, majority[majority.Most].Counting);

            var tie = Readings(("AB 1", CountryCode.AUSTRIA), ("CD 2", CountryCode.AUSTRIA));
            Assert.AreEqual(0, tie.Most);

            var country = Readings(("AB 1", CountryCode.UNKNOWN), ("AB 1", CountryCode.AUSTRIA));
            Assert.AreEqual(CountryCode.AUSTRIA, country[country.Most].Country);
        }

        [Test]
        public void TheMailTextOfAFoundPlateGetsItsDataInThePlaceholders()
        {
            var masterData = new LprMasterData("W 12345", new List<string> { "Smith" })
            {
                GroupNames = new List<string> { "Staff", "Visitors" }
            };
            var eventData = new LprEventData("W 12345", 5, "Gate", 9, "Lane 1", TimeConversion.DateTimeToLong(new DateTime(2024, 3, 1, 8, 30, 0)))
            {
                CountryName = "A"
            };

            string text = new LprEmailMacro().ResolveMacros("[0] [1] of [9] ([2]) at [6], [8], module [7]", masterData, eventData, "LPR 1");

            Assert.AreEqual("<img src=\"cid:image0\"> W 12345 of Smith (Staff, Visitors) at Lane 1, A, module LPR 1", text);
        }

        [Test]
        public void AReadPlateIsExportedAsXmlWithItsCountryAndItsImageAsJpeg()
        {
            byte[] png;
            using (var bitmap = new Bitmap(8, 6))
            using (var stream = new MemoryStream())
            {
                bitmap.Save(stream, ImageFormat.Png);
                png = stream.ToArray();
            }
            var lprData = new Lanratra.Analytics.Contract.DataClasses.LprData
            {
                LicensePlate = "W 12345",
                CountryCode = Lanratra.Analytics.Contract.Enums.CountryCode.AUSTRIA,
                TimeStamp = new DateTime(2024, 3, 1, 8, 30, 0),
                LaneId = "Lane 1",
                ImageData = png
            };
            var writer = new StringWriter();
            var text = writer.GetStringBuilder();

            LprXmlExporter.Export(null, lprData, writer, true, null);

            var record = XDocument.Parse(text.ToString()).Root.Element("LPRTAB");
            Assert.AreEqual("W 12345", record.Element("LicensePlate").Value);
            Assert.AreEqual("A", record.Element("Country").Value);
            Assert.AreEqual("Lane 1", record.Element("Lane").Value);
            byte[] image = Convert.FromBase64String(record.Element("ImageData").Value);
            Assert.AreEqual(new byte[] { 0xFF, 0xD8 }, new[] { image[0], image[1] }, "the image is a JPEG");
        }

        [Test]
        public void WithoutADongleNoEngineIsLicensed()
        {
            Assert.AreEqual(0, ArhDongle.CheckforArh());
        }
    }
}
