using System;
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
            if (Type.GetType("System.Windows.Media.Color, PresentationCore, Version=4.0.0.0, Culture=neutral, PublicKeyToken=31bf3856ad364e35") == null)
                Assert.Ignore("OemResources needs WPF (PresentationCore), which this runtime lacks.");
            Assert.AreEqual(Resource1.ProductName, OemResources.ProductName);
        }
    }
}
