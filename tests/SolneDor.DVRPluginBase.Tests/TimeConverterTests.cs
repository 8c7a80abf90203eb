using System;
using NUnit.Framework;

namespace SolneDor.DVRPluginBase.Tests
{
    public class TimeConverterTests
    {
        [Test]
        public void MillisecondsSince1970Utc_RoundTripAndMarkTheOpenEnd()
        {
            var oneSecondPastEpoch = new DateTime(1970, 1, 1, 0, 0, 1, DateTimeKind.Utc);
            Assert.AreEqual(1000, TimeConverter.DateTimeToLong(oneSecondPastEpoch));
            Assert.AreEqual(oneSecondPastEpoch.ToLocalTime(), TimeConverter.LongToDateTime(1000));

            Assert.IsTrue(TimeConverter.IsMaxTime(TimeConverter.MaxAsLong - 3600000));
            Assert.IsFalse(TimeConverter.IsMaxTime(TimeConverter.NowAsLong));
            Assert.IsTrue(TimeConverter.CheckValueLongToDateTime(0));
            Assert.IsFalse(TimeConverter.CheckValueLongToDateTime(TimeConverter.MaxAsLong + 86400000));
        }
    }
}
