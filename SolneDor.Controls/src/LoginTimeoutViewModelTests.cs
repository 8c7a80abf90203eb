/*
 * NUnit tests that pin down how LoginTimeoutViewModel converts timeouts. SetTimeout takes
 * milliseconds, and Timeout holds whole seconds as text. GetTimeout turns that text back into
 * milliseconds, and IsTimeoutValid judges the text. Each test sets values and then asserts on the
 * other side of the conversion, so these tests fix the seconds-to-milliseconds factor of 1000.
 */
using NUnit.Framework;

namespace SolneDor.Controls
{
    [TestFixture]
    public class LoginTimeoutViewModelTests
    {
        /// <summary>
        /// A new instance is created in Init for each test, so no Timeout value carries over
        /// between tests.
        /// </summary>
        LoginTimeoutViewModel ViewModelUnderTest;

        /// <summary>
        /// NUnit runs this before every test method.
        /// </summary>
        [SetUp]
        public void Init()
        {
            ViewModelUnderTest = new LoginTimeoutViewModel();
        }

        [Test]
        public void SetTimeoutDoesNotCrashWithNegativeValue()
        {
            // Negative millisecond inputs, down to int.MinValue, must not throw; the Timeout text
            // they produce is not checked here.
            Assert.DoesNotThrow(() => ViewModelUnderTest.SetTimeout(-1));
            Assert.DoesNotThrow(() => ViewModelUnderTest.SetTimeout(-1000));
            Assert.DoesNotThrow(() => ViewModelUnderTest.SetTimeout(int.MinValue));
        }

        [Test]
        public void TimeoutHasCorrectValue()
        {
            // Milliseconds are divided into whole seconds for display, e.g. 30000 becomes "30" and
            // 7200000 becomes "7200".
            ViewModelUnderTest.SetTimeout(0);
            Assert.AreEqual("0", ViewModelUnderTest.Timeout);

            ViewModelUnderTest.SetTimeout(1000);
            Assert.AreEqual("1", ViewModelUnderTest.Timeout);

            ViewModelUnderTest.SetTimeout(30000);
            Assert.AreEqual("30", ViewModelUnderTest.Timeout);

            ViewModelUnderTest.SetTimeout(180000);
            Assert.AreEqual("180", ViewModelUnderTest.Timeout);

            ViewModelUnderTest.SetTimeout(7200000);
            Assert.AreEqual("7200", ViewModelUnderTest.Timeout);
        }

        [Test]
        public void GetTimeoutReturnsCorrectValueWithValidInput()
        {
            ViewModelUnderTest.SetTimeout(0);
            Assert.AreEqual(0, ViewModelUnderTest.GetTimeout());

            ViewModelUnderTest.SetTimeout(1000);
            Assert.AreEqual(1000, ViewModelUnderTest.GetTimeout());

            ViewModelUnderTest.SetTimeout(30000);
            Assert.AreEqual(30000, ViewModelUnderTest.GetTimeout());

            // Sub-second remainders are dropped, not rounded: 30001, 30500 and 30999 all come back
            // as 30000, so a round trip through SetTimeout and GetTimeout truncates to whole
            // seconds.
            ViewModelUnderTest.SetTimeout(30001);
            Assert.AreEqual(30000, ViewModelUnderTest.GetTimeout());

            ViewModelUnderTest.SetTimeout(30500);
            Assert.AreEqual(30000, ViewModelUnderTest.GetTimeout());

            ViewModelUnderTest.SetTimeout(30999);
            Assert.AreEqual(30000, ViewModelUnderTest.GetTimeout());

            ViewModelUnderTest.SetTimeout(180000);
            Assert.AreEqual(180000, ViewModelUnderTest.GetTimeout());

            ViewModelUnderTest.SetTimeout(7200000);
            Assert.AreEqual(7200000, ViewModelUnderTest.GetTimeout());
        }

        [Test]
        public void GetTimeoutReturnsCorrectValueWithValidInput2()
        {
            // GetTimeout also reads a Timeout string assigned directly and multiplies the seconds
            // by 1000, e.g. "1" gives 1000.
            ViewModelUnderTest.Timeout = "0";
            Assert.AreEqual(0, ViewModelUnderTest.GetTimeout());

            ViewModelUnderTest.Timeout = "1";
            Assert.AreEqual(1000, ViewModelUnderTest.GetTimeout());

            ViewModelUnderTest.Timeout = "30";
            Assert.AreEqual(30000, ViewModelUnderTest.GetTimeout());

            ViewModelUnderTest.Timeout = "180";
            // SetTimeout(180000) overwrites the "180" assigned just before, so this case goes
            // through the millisecond setter rather than the string.
            ViewModelUnderTest.SetTimeout(180000);
            Assert.AreEqual(180000, ViewModelUnderTest.GetTimeout());

            ViewModelUnderTest.Timeout = "7200";
            Assert.AreEqual(7200000, ViewModelUnderTest.GetTimeout());
        }

        [Test]
        public void GetTimeoutReturnsNegativeValueWithInvalidInput()
        {
            // Empty, blank, negative and non-numeric text must all give a result below zero; only
            // the sign is asserted, not a specific value.
            ViewModelUnderTest.Timeout = string.Empty;
            Assert.IsTrue(0 > ViewModelUnderTest.GetTimeout());

            ViewModelUnderTest.Timeout = "    ";
            Assert.IsTrue(0 > ViewModelUnderTest.GetTimeout());

            ViewModelUnderTest.Timeout = "-5";
            Assert.IsTrue(0 > ViewModelUnderTest.GetTimeout());

            ViewModelUnderTest.Timeout = "abcde";
            Assert.IsTrue(0 > ViewModelUnderTest.GetTimeout());

            ViewModelUnderTest.Timeout = "lghgjö0432670346703746";
            Assert.IsTrue(0 > ViewModelUnderTest.GetTimeout());
        }

        [Test]
        public void IsTimeoutValidReturnsCorrectValue()
        {
            // Validity is judged on the seconds text; the positive values tested pass, while "0"
            // is not covered here even though GetTimeout accepts it.
            ViewModelUnderTest.Timeout = "1";
            Assert.IsTrue(ViewModelUnderTest.IsTimeoutValid());

            ViewModelUnderTest.Timeout = "10";
            Assert.IsTrue(ViewModelUnderTest.IsTimeoutValid());

            ViewModelUnderTest.Timeout = "100";
            Assert.IsTrue(ViewModelUnderTest.IsTimeoutValid());

            ViewModelUnderTest.Timeout = "1000";
            Assert.IsTrue(ViewModelUnderTest.IsTimeoutValid());

            ViewModelUnderTest.Timeout = string.Empty;
            Assert.IsFalse(ViewModelUnderTest.IsTimeoutValid());

            ViewModelUnderTest.Timeout = "   ";
            Assert.IsFalse(ViewModelUnderTest.IsTimeoutValid());

            ViewModelUnderTest.Timeout = "a";
            Assert.IsFalse(ViewModelUnderTest.IsTimeoutValid());

            ViewModelUnderTest.Timeout = "-100";
            Assert.IsFalse(ViewModelUnderTest.IsTimeoutValid());

            // Text that mixes digits and letters is rejected as a whole, so leading or trailing
            // digits alone do not make it valid.
            ViewModelUnderTest.Timeout = "00aa00";
            Assert.IsFalse(ViewModelUnderTest.IsTimeoutValid());
        }
    }
}
