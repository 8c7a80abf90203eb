using System;
using System.Globalization;
using System.Threading;
using NUnit.Framework;
using Lanratra.Shared.Utils;

namespace Lanratra.Shared.Tests
{
    public class TimeConversionTests
    {
        static readonly TimeZoneInfo PlusTwo = TimeZoneInfo.CreateCustomTimeZone("plus2", TimeSpan.FromHours(2), "plus2", "plus2");

        [Test]
        public void ConvertsBetweenZoneTimeAndMillisecondsSince1970()
        {
            var local = new DateTime(1970, 1, 1, 2, 0, 1, 500);
            Assert.AreEqual(1500, TimeConversion.DateTimeToLong(local, PlusTwo));
            Assert.AreEqual(local, TimeConversion.LongToDateTime(1500, PlusTwo));
            Assert.AreEqual(new DateTime(1970, 1, 1, 0, 0, 1, 500), TimeConversion.LongToDateTimeUTC(1500));
        }

        [Test]
        public void ClampsValuesOutsideTheDateRange()
        {
            Assert.AreEqual(DateTime.MaxValue, TimeConversion.LongToDateTime(long.MaxValue, PlusTwo));
            Assert.AreEqual(DateTime.MinValue, TimeConversion.LongToDateTime(long.MinValue, PlusTwo));
            Assert.IsTrue(TimeConversion.CheckValueLongToDateTime(0));
            Assert.IsFalse(TimeConversion.CheckValueLongToDateTime(300000000000000));
            Assert.IsFalse(TimeConversion.CheckValueLongToDateTime(long.MaxValue), "the maximum-time sentinel is no date");
            Assert.IsTrue(TimeConversion.IsMaxTime(TimeConversion.MaxAsLong));
            Assert.IsFalse(TimeConversion.IsMaxTime(TimeConversion.NowAsLong));
        }

        [Test]
        public void FormatsWithMillisecondsAfterTheSeconds()
        {
            CultureInfo saved = Thread.CurrentThread.CurrentCulture;
            Thread.CurrentThread.CurrentCulture = CultureInfo.InvariantCulture;
            try
            {
                Assert.AreEqual("01/02/2020 03:04:05.678",
                    TimeConversion.DateTimeToStringWithMillisec(new DateTime(2020, 1, 2, 3, 4, 5, 678)));
            }
            finally
            {
                Thread.CurrentThread.CurrentCulture = saved;
            }
        }
    }
}
