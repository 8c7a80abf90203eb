/*
 * NUnit tests for StringUtils check that hex-string parsing throws on malformed input and succeeds
 * on a valid pair. They also check that protecting then unprotecting a string returns the
 * original.
 */
using System;
using System.Collections.Generic;
using NUnit.Framework;

using SolneDor;

namespace SolneDor.Base
{
    [TestFixture]
    public class StringUtilsTest
    {
        private const string Wrong1 = "001";
        private const string Wrong2 = "xy";
        private const string Correct1 = "01";
        /// <summary>
        /// The helper methods below read this array by index: index 1 is "cvx", not Wrong2, and
        /// index 2 is Wrong2.
        /// </summary>
        private string[] WrongValues = new string[]{ Wrong1, "cvx", Wrong2 };

        /// <summary>
        /// These helpers have no [Test] attribute; they are wrapped in TestDelegate so that
        /// Assert.Throws can invoke them and catch the exception.
        /// </summary>
        public void StringToByteArrayHex_Wrong1()
        {
            StringUtils.StringToByteArrayHex(WrongValues[0]);
        }

        public void StringToByteArrayHex_Wrong2()
        {
            StringUtils.StringToByteArrayHex(WrongValues[1]);
        }

        public void StringToByteArrayHex_Wrong3()
        {
            StringUtils.StringToByteArrayHex(WrongValues[2]);
        }

        [Test]
        public void TestStringToByteArrayHex_ArgumentException1()
        {
            // Assert.Throws requires exactly ArgumentException, not a subtype, and the returned
            // exception's message is printed to the test output.
            Exception e = Assert.Throws<System.ArgumentException>(new TestDelegate(StringToByteArrayHex_Wrong1));
            Assert.IsTrue(e is ArgumentException, "Not expected exception thrown");
            Console.WriteLine(e.Message);
        }

        [Test]
        public void TestStringToByteArrayHex_ArgumentException2()
        {
            Exception e = Assert.Throws<System.ArgumentException>(new TestDelegate(StringToByteArrayHex_Wrong2));
            Assert.IsTrue(e is ArgumentException, "Not expected exception thrown");
            Console.WriteLine(e.Message);
        }

        [Test]
        public void TestStringToByteArrayHex_FormatExceptionException1()
        {
            // Here the input is "xy", which has even length but is not hex, and it must raise
            // FormatException rather than ArgumentException.
            Exception e = Assert.Throws<System.FormatException>(new TestDelegate(StringToByteArrayHex_Wrong3));
            Assert.IsTrue(e is FormatException, "Not expected exception thrown");
            Console.WriteLine(e.Message);
        }

        [Test]
        public void TestStringToByteArrayHex_BaseOk()
        {
            // This test passes as long as no exception is thrown; the resulting bytes are not
            // checked.
            StringUtils.StringToByteArrayHex(Correct1);
        }

        [Test]
        public void TestProtectAndUnprotect()
        {
            List<string> Strings = new List<string>();
            Strings.Add("12345");
            Strings.Add("pass");
            Strings.Add("abc");
            // Umlauts, a section sign, a quote and other symbols check that the round trip keeps
            // non-ASCII and special characters.
            Strings.Add ( "öü+p302855öäläö§$&/)&%§\"=" );
            string expected;
            string actual;

            foreach (string p in Strings)
            {
                expected = p;
                actual = StringUtils.StringToStringUnprotected ( StringUtils.StringToStringProtected(p ) );
                Assert.AreEqual(expected, actual);
            }
            
        }

    }
}
