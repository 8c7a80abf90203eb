using System;
using System.Globalization;
using System.IO;
using System.IO.Abstractions;
using System.IO.Compression;
using System.Security.Cryptography;
using System.Xml.Serialization;
using NUnit.Framework;
using SolneDor.Base.Arh;
using SolneDor.Base.Configuration;
using SolneDor.Base.Joystick;
using SolneDor.Base.PluginSystem;

namespace SolneDor.Base.Tests
{
    /// <summary>
    /// The rules and error paths that the jobs of SolneDor.Base rest on.
    /// </summary>
    public class BaseRulesTests
    {
        private string _dir;

        [SetUp]
        public void CreateDirectory()
        {
            _dir = Path.Combine(Path.GetTempPath(), "058rules_" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(_dir);
        }

        [TearDown]
        public void DeleteDirectory()
        {
            try { Directory.Delete(_dir, true); } catch (IOException) { }
        }

        [Test]
        public void ArchiveEntriesOutsideTheTargetFolderAreRefusedOrSkipped()
        {
            string zip = Path.Combine(_dir, "evil.zip");
            using (ZipArchive archive = ZipFile.Open(zip, ZipArchiveMode.Create))
            {
                using (var writer = new StreamWriter(archive.CreateEntry("good.txt").Open())) { writer.Write("good"); }
                using (var writer = new StreamWriter(archive.CreateEntry("../evil.txt").Open())) { writer.Write("evil"); }
            }
            string outFolder = Path.Combine(_dir, "out");

            Assert.Throws<ArgumentException>(() => ArchiveExtractorFactory.CreateDefaultExtractor(new FileSystem()).ExtractArchive(zip, outFolder));
            ArchiveExtractorFactory.CreateSharpZipLibExtractor().ExtractArchive(zip, outFolder);

            Assert.IsFalse(File.Exists(Path.Combine(_dir, "evil.txt")));
            Assert.AreEqual("good", File.ReadAllText(Path.Combine(outFolder, "good.txt")));
            Assert.Throws<FileNotFoundException>(() => ArchiveExtractorFactory.CreateSharpZipLibExtractor().ExtractFilesWithNames(Path.Combine(_dir, "missing.zip")));
        }

        [Test]
        public void PluginSignatureIsRefusedWithoutTheEmbeddedCertificate()
        {
            string plugin = Path.Combine(_dir, "plugin");
            Directory.CreateDirectory(plugin);
            using (var stream = File.Create(Path.Combine(plugin, "plugin.xml")))
            {
                new XmlSerializer(typeof(PluginInfo)).Serialize(stream, new PluginInfo { Name = "test", SignatureValid = true });
            }
            File.WriteAllBytes(Path.Combine(plugin, "plugin.sig"), new byte[128]);

            var validator = new SeiPluginValidator(new FileSystem(), SHA1.Create(), new EmbeddedResourceCertificateReader());

            Assert.IsNull(new EmbeddedResourceCertificateReader().GetCertificateData());
            Assert.IsFalse(validator.GetPluginInfo(plugin).SignatureValid);
        }

        [Test]
        public void CountryCodesAreReadFromTheEmbeddedTable()
        {
            var converter = new CountryInformationConverter(new CountryInformationRepository());

            Assert.AreEqual("D", converter.GetAbbreviation(CountryCode.GERMANY));
            Assert.AreEqual("???", converter.GetAbbreviation(CountryCode.INVALID));
            // The first row of a shared code wins.
            Assert.AreEqual(CountryCode.GERMANY, converter.GetCountryCodeFromNewArh(49123));
            Assert.AreEqual(CountryCode.AUSTRIA, converter.GetCountryCodeFromArh(4312));
            Assert.AreEqual((CountryCode)(-1), converter.GetCountryCodeFromArh(99999));
            Assert.AreEqual(4900, converter.GetArhCodeFromCountryCode(CountryCode.GERMANY_OLD));
        }

        [Test]
        public void ErrorsAreEqualByCodeAndAMissingResultIsUnknown()
        {
            Assert.IsTrue(new Error(0) == Error.OK);
            Assert.IsTrue(Error.STD_ERR_COM_BADRESPONSE == new Error(-20220));
            Assert.IsFalse(new Error() == Error.OK);
            Assert.IsFalse(Error.OK == null);
            Assert.AreEqual(Error.Unknown, (Error)(MethodResult<int>)null);
            Assert.IsTrue(new MethodResult<int>(5).IsOK());
            Assert.IsTrue(new Error(-23000).IsInRange(-23999, -23000));
            Assert.IsFalse(new Error(-24000).IsInRange(-23999, -23000));
            StringAssert.EndsWith("(-20220)", Error.STD_ERR_COM_BADRESPONSE.ToString());
        }

        [Test]
        public void UtcTimesConvertAndTheMissingTimeStaysTheEarliest()
        {
            var zone = TimeZoneInfo.CreateCustomTimeZone("UTC+1", TimeSpan.FromHours(1), "UTC+1", "UTC+1");

            Assert.AreEqual(86400000L, TimeConversion.DateTimeToLong(new DateTime(1970, 1, 2, 0, 0, 0, DateTimeKind.Utc), zone));
            Assert.AreEqual(DateTime.MinValue, TimeConversion.Minimum(new DateTime(1960, 1, 1), DateTime.MinValue));
        }

        [Test, Timeout(10000)]
        public void TheInvariantCultureGetsTheEmptyLanguageFolder()
        {
            Assert.AreEqual(string.Empty, LocalizationHelper.GetCultureSubDirectoryName(CultureInfo.InvariantCulture));
        }

        [Test]
        public void AHidInstanceIsTheSectionBetweenTheLastTwoSeparators()
        {
            var id = HidInstanceIdentifier.FromDevicePathName(@"\\?\HID#VID_046D&PID_C215#7&30133f93&0&0000#{4d1e55b2-f16f-11cf-88cb-001111000030}");

            Assert.AreEqual("7&30133f93&0&0000", id.ToString());
        }

        [Test]
        public void ABrokenConfigurationFileIsReplacedByItsBackup()
        {
            string file = Path.Combine(_dir, "client.conf.xml");
            var conf = new Configuration.Configuration { StreamingPort = 4711 };
            ConfigurationManager.Save(file, conf);
            Assert.IsTrue(ConfigurationManager.TryLoad(file, out _));
            File.WriteAllText(file, "<broken");

            Assert.IsTrue(ConfigurationManager.TryLoad(file, out Configuration.Configuration loaded));

            Assert.AreEqual(4711, loaded.StreamingPort);
            Assert.IsTrue(ConfigurationManager.TryLoad(file, out loaded));
            File.Delete(file);
            File.Delete(file + ".bkp");
            Assert.IsFalse(ConfigurationManager.TryLoad(file, out loaded));
        }
    }

    /// <summary>
    /// Error codes as a receiver reads them back from their numbers.
    /// </summary>
    public class ErrorCodeNumberTests
    {
        [Test]
        public void EachErrorCodeNumberNamesOneError()
        {
            var sent = new Error(ErrorCode.ImageHandlerNotSet);
            var received = new Error(sent.Number);

            Assert.AreNotEqual(new Error(ErrorCode.NoVideoOnlyAudio), received);
            Assert.AreEqual(nameof(ErrorCode.ImageHandlerNotSet), received.Code.ToString());
        }
    }
}
