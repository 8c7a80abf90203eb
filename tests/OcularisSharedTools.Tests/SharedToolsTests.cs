using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using NUnit.Framework;
using Ocularis;

namespace OcularisSharedTools.Tests
{
    public class SharedToolsTests
    {
        /// <summary>
        /// Writes a file where the code reads it, keeping and restoring whatever stood there.
        /// </summary>
        private static void WithFile(string path, string text, Action run)
        {
            string backup = File.Exists(path) ? File.ReadAllText(path) : null;
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            File.WriteAllText(path, text);
            try
            {
                run();
            }
            finally
            {
                if (backup == null)
                    File.Delete(path);
                else
                    File.WriteAllText(path, backup);
            }
        }

        [Test]
        public void TranslatorLooksUpTheTranslationFileNamedInTheSettings()
        {
            string words = Path.Combine(Path.GetTempPath(), "Translation-" + Guid.NewGuid() + ".txt");
            File.WriteAllLines(words, new[] { "Save changes | Änderungen speichern", "no separator here", "Private|Privat|e", "Empty|" });
            string settings = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData) + "/ZaldaLia/OcularisClient/settings.xml";
            try
            {
                WithFile(settings, "<setup><translationpath path=\"" + words + "\"/></setup>", () =>
                {
                    Translator.Initialize(true);
                    Assert.AreEqual("Änderungen speichern", Translator.Lookup("  SAVE changes! "));
                    Assert.AreEqual("Privat|e", Translator.Lookup("Private"));
                    Assert.AreEqual("empty", Translator.Lookup("Empty"), "a blank translation gives the normalised input");
                    Assert.AreEqual("No entry.", Translator.Lookup("No entry."));
                    Assert.AreEqual("Italian", Translator.GetLanguageID("Italiano"));
                    Assert.AreEqual("English", Translator.GetLanguageID("Klingon"));
                });
            }
            finally
            {
                File.Delete(words);
                Translator.Initialize(true);
            }
        }

        public class OtherAdapter : INVRAdapter
        {
            public string Protocol() { return "Other driver"; }
            public bool Detect(string host, TimeSpan timeout) { return false; }
            public ICamera GetCameraById(string id) { return null; }
            public string GetErrorString() { return ""; }
            public LoginResult Login(string host, string user, string pass, Authentication auth, TimeSpan timeout) { return LoginResult.Failure; }
            public void Logout() { }
            public string ServerProductName() { return ""; }
            public void Shutdown() { }
            public IEnumerable<ICamera> Cameras() { return null; }
            public IEnumerable<IMicrophone> Mics() { return null; }
            public IEnumerable<ISpeaker> Speakers() { return null; }
            public IEnumerable<ITrigger> Triggers() { return null; }
            public IEnumerable<IInput> Inputs() { return null; }
            public IEnumerable<IRelay> Relays() { return null; }
            public IEnumerable<IAlert> Alerts() { return null; }
            public IUserRights UserRights() { return null; }
            public bool GetClientLogOffPrivilege(string username, string password, byte type) { return false; }
        }

        [Test]
        public void CustomizationLoadReadsTheSkinBesideTheProgram()
        {
            ApplicationState.Protocol = new NvrAdapterRepository.NVRAdapterDescription(typeof(OtherAdapter).Assembly,
                typeof(OtherAdapter), false, false, false, false, false, false, false, false);
            string skin = Path.GetDirectoryName(Application.ExecutablePath) + "/skin_custom.xml";
            try
            {
                WithFile(skin, "<skin><printheader>Head</printheader><brandurl>http://brand.example</brandurl>"
                    + "<viewdesigner><view><background><lowcolor>FF102030</lowcolor><highcolor>not hex</highcolor></background></view></viewdesigner></skin>", () =>
                {
                    Assert.IsTrue(Customization.Load());
                    Assert.AreEqual("Ocularis Client (limited mode)", Customization.BrandText);
                    Assert.AreEqual("Head", Customization.BrandPrintHeader);
                    Assert.AreEqual("http://brand.example", Customization.BrandUrl);
                    Assert.AreEqual(Color.FromArgb(255, 0x10, 0x20, 0x30), Customization.ViewDesignerViewBackgroundLowColor);
                    Assert.AreEqual(Color.FromArgb(43, 43, 43), Customization.ViewDesignerViewBackgroundHighColor, "a value that is no hex number keeps the default");
                });
                Assert.IsFalse(Customization.Load(), "no skin file");
            }
            finally
            {
                ApplicationState.Protocol = null;
            }
        }

        [Test]
        public void EncryptedPasswordDecryptsAndBadInputGivesNull()
        {
            string cipher = Encryption.EncryptPassword("s3cret pässword");

            Assert.AreNotEqual("s3cret pässword", cipher);
            Assert.AreEqual("s3cret pässword", Encryption.DecryptPassword(cipher));
            Assert.IsNull(Encryption.DecryptPassword(""));
            Assert.IsNull(Encryption.DecryptPassword("not base64!"));
            Assert.IsNull(Encryption.DecryptPassword(Convert.ToBase64String(new byte[] { 1, 2, 3 })));
        }
    }
}
