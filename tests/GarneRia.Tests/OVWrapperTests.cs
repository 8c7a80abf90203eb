using System;
using System.Runtime.InteropServices;
using NUnit.Framework;

namespace GarneRia.Tests
{
    public class OVWrapperTests
    {
        [Test]
        public void NewRuleMarshalsWithItsIdFirstAndTheTripwireAtTheHeadOfTheDescription()
        {
            OV_Rule rule = new OVWrapper().newOVRule();

            // As pushOVRule hands it to the engine and checkRules reads it back.
            IntPtr pRule = Marshal.AllocHGlobal(Marshal.SizeOf(rule));
            byte[] raw = new byte[Marshal.SizeOf(rule)];
            try
            {
                Marshal.StructureToPtr(rule, pRule, false);
                Marshal.Copy(pRule, raw, 0, raw.Length);
            }
            finally
            {
                Marshal.FreeHGlobal(pRule);
            }

            byte[] id = new byte[16];
            Array.Copy(raw, id, 16);
            Assert.AreEqual(rule.ruleId.value, id);

            byte[] description = rule.ruleDescription.description;
            Assert.AreEqual(472, description.Length);
            Assert.AreEqual(0.6125f, BitConverter.ToSingle(description, 0));
            Assert.AreEqual(0.5166f, BitConverter.ToSingle(description, 4));
            Assert.AreEqual(0.9562f, BitConverter.ToSingle(description, 8));
            Assert.AreEqual(0.675f, BitConverter.ToSingle(description, 12));
            Assert.AreEqual((int)OV_LINE_CROSS_DIRECTION.ANY_DIRECTION, BitConverter.ToInt32(description, 16));
        }

        [Test]
        public void AGreyPixelConvertsToItsGreyAsLumaAndNoChroma()
        {
            byte[,] all = new OVWrapper().RGBArray2All(new byte[] { 100, 100, 100 });

            Assert.AreEqual(new byte[] { 100, 0, 0 }, new[] { all[0, 3], all[0, 4], all[0, 5] });
        }
    }
}
