using NUnit.Framework;

namespace OculUtilities.Tests
{
    public class RegistryUtilTests
    {
        [Test]
        public void WritesReadsAndDeletesValuesBelowThePluginRoot()
        {
            var util = new RegistryUtil();
            Assert.IsTrue(util.Write(@"Tests\Site", RegistryUtil.OCULARIS_USER_KEY, "operator"));
            Assert.AreEqual("operator", util.Read(@"Tests\Site", RegistryUtil.OCULARIS_USER_KEY, "none"));
            Assert.AreEqual("none", util.Read(@"Tests\Site", RegistryUtil.OCULARIS_PASSWORD_KEY, "none"));

            util.Delete("Tests");
            Assert.AreEqual("none", util.Read(@"Tests\Site", RegistryUtil.OCULARIS_USER_KEY, "none"));
        }

        [Test]
        public void DecryptsWhatItEncryptedAndRejectsOtherText()
        {
            var util = new RegistryUtil();
            string cipher = util.Encrypt("secret");
            Assert.AreNotEqual("secret", cipher);
            Assert.AreEqual("secret", util.Decrypt(cipher));
            Assert.IsNull(util.Decrypt("not base64!"));
        }
    }
}
