using NUnit.Framework;
using SolneDor.TextResources;

namespace SolneDor.TextResources.Tests
{
    public class TextResourcesTests
    {
        [Test]
        public void Resource1ReadsDeclaredAndCallerKeysFromTheEmbeddedTable()
        {
            Assert.AreEqual("ProductName", Resource1.ProductName);
            Assert.AreEqual("Time range 13", Resource1.ConfigurationTimeRange13);
            Assert.AreEqual("Unknown", Resource1.Unknown);
            Assert.AreEqual("Common_General", Resource1.Common_General);
        }

        [Test]
        public void PrefixLookupFindsOnlyExistingKeys()
        {
            Assert.IsTrue(TextResourceHelper.TryGetValueForPrefixWithNumber("ConfigurationTimeRange", 13, out var text));
            Assert.AreEqual("Time range 13", text);
            Assert.IsFalse(TextResourceHelper.TryGetValueForPrefixWithNumber("ConfigurationTimeRange", 99999, out text));
        }

        [Test]
        public void OemResourcesTakesTheProductNameFromResource1()
        {
            Assert.AreEqual(Resource1.ProductName, OemResources.ProductName);
        }
    }
}
