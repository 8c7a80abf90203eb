using System.Collections.Generic;
using NUnit.Framework;

namespace SolneDor.Base.Tests
{
    /// <summary>
    /// Sorting names and creating analytics rules, as the configuration and client lists do.
    /// </summary>
    public class BaseFindsTests
    {
        [Test]
        public void NatCompareSortsNamesStartingWithNegativeNumbersByValue()
        {
            var names = new List<string> { "-2", "-5 cam", "-100", "-40 cam", "-20", "-10", "-13", "-12" };

            names.Sort((a, b) => NatCompare.Compare(a, b));

            CollectionAssert.AreEqual(new[] { "-100", "-40 cam", "-20", "-13", "-12", "-10", "-5 cam", "-2" }, names);
        }

        [Test]
        public void VcaRuleBaseFactoryCreatesTheOccupancyAndDwellRules()
        {
            Assert.IsInstanceOf<VcaRuleBaseOccupies>(VcaRuleBaseFactory.CreateRuleBase(VcaTriggerType.OCCUPANCY));
            Assert.IsInstanceOf<VcaRuleBaseDwells>(VcaRuleBaseFactory.CreateRuleBase(VcaTriggerType.DWELLTIME));
        }
    }
}
