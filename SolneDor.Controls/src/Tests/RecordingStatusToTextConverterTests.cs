/*
 * NUnit tests that pin down RecordingStatusToTextConverter. Convert must map 0 to the OK text and
 * other inputs tried (null, a plain object, -1 and 17) to the error caption. ConvertBack must map
 * the OK text, in its original, lowercase or uppercase form, to 0 and every other input tried to
 * -1. Neither direction may throw on null. A fresh converter is created before each test, so no
 * state carries over between tests.
 */
using System;
using System.Text;
using NUnit.Framework;
using SolneDor.TextResources;
using SolneDor.Controls.Converters;

namespace SolneDor.Controls.Tests
{
    [TestFixture]
    public class RecordingStatusToTextConverterTests
    {
        RecordingStatusToTextConverter ConverterUnderTest;

        [SetUp]
        public void Init()
        {
            // NUnit runs SetUp before every test, so each test works on its own converter
            // instance.
            ConverterUnderTest = new RecordingStatusToTextConverter();
        }

        [Test]
        public void DoesNotCrashWithNull()
        {
            // This test only requires that no exception is thrown; the values returned for null
            // are checked in the tests below.
            Assert.DoesNotThrow(() => ConverterUnderTest.Convert(null, typeof(string), null, null));
            Assert.DoesNotThrow(() => ConverterUnderTest.ConvertBack(null, typeof(int), null, null));
        }

        [Test]
        public void ConvertConvertsUndefinedToError()
        {
            var expectedMsg = Resource1.Common_Caption_Error;
            string actualMsg;
            
            actualMsg = ConverterUnderTest.Convert(null, typeof(string), null, null) as string;
            Assert.AreEqual(expectedMsg, actualMsg, "Wrong conversion of null");

            // A plain object and an int that is neither 0 nor -1 must fall back to the error
            // caption, just like null.
            actualMsg = ConverterUnderTest.Convert(new object(), typeof(string), null, null) as string;
            Assert.AreEqual(expectedMsg, actualMsg, "Wrong conversion of new object()");

            actualMsg = ConverterUnderTest.Convert(17, typeof(string), null, null) as string;
            Assert.AreEqual(expectedMsg, actualMsg, "Wrong conversion of 17");
        }

        [Test]
        public void ConvertBackConvertsUndefinedToNotZero()
        {
            int expected = -1;
            int result;

            // The cast to int also requires ConvertBack to return a boxed int; any other return
            // type fails with an InvalidCastException instead of an assertion message.
            result = (int)ConverterUnderTest.ConvertBack(null, typeof(string), null, null);
            Assert.AreEqual(expected, result, "Wrong conversion of null");

            result = (int)ConverterUnderTest.ConvertBack(new object(), typeof(string), null, null);
            Assert.AreEqual(expected, result, "Wrong conversion of new object()");

            result = (int)ConverterUnderTest.ConvertBack(17, typeof(string), null, null);
            Assert.AreEqual(expected, result, "Wrong conversion of 17");
        }

        [Test]
        public void ConvertReturnCorrectValue()
        {
            var errorMsg = Resource1.Common_Caption_Error;
            var okMsg = Resource1.Common_OK;
            // 0 is the status shown as OK; -1 is shown as the error caption.
            var result = ConverterUnderTest.Convert(0, typeof(string), null, null) as string;
            Assert.AreEqual(okMsg, result);
            result = ConverterUnderTest.Convert(-1, typeof(string), null, null) as string;
            Assert.AreEqual(errorMsg, result);
        }

        [Test]
        public void ConvertBackReturnCorrectValue()
        {
            var errorMsg = Resource1.Common_Caption_Error;
            var okMsg = Resource1.Common_OK;
            // -1 is the catch-all result of ConvertBack: the error caption, empty and blank
            // strings, and arbitrary words all map to it.
            Assert.IsTrue(-1 == (int)ConverterUnderTest.ConvertBack(errorMsg, typeof(string), null, null));
            Assert.IsTrue(-1 == (int)ConverterUnderTest.ConvertBack(String.Empty, typeof(string), null, null));
            Assert.IsTrue(-1 == (int)ConverterUnderTest.ConvertBack("", typeof(string), null, null));
            Assert.IsTrue(-1 == (int)ConverterUnderTest.ConvertBack("    ", typeof(string), null, null));
            Assert.IsTrue(-1 == (int)ConverterUnderTest.ConvertBack("!", typeof(string), null, null));
            Assert.IsTrue(-1 == (int)ConverterUnderTest.ConvertBack("yees", typeof(string), null, null));
            Assert.IsTrue(-1 == (int)ConverterUnderTest.ConvertBack("dummy", typeof(string), null, null));
            Assert.IsTrue(-1 == (int)ConverterUnderTest.ConvertBack("XXX", typeof(string), null, null));
            Assert.IsTrue(0 == (int)ConverterUnderTest.ConvertBack(okMsg, typeof(string), null, null));
            // Lowercase and uppercase forms of the OK text still give 0, so the comparison must
            // ignore case at least for these forms.
            Assert.IsTrue(0 == (int)ConverterUnderTest.ConvertBack(okMsg.ToLower(), typeof(string), null, null));
            Assert.IsTrue(0 == (int)ConverterUnderTest.ConvertBack(okMsg.ToUpper(), typeof(string), null, null));
        }
    }
}
