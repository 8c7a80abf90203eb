using System;
using System.Collections;
using System.IO;
using System.Linq;
using System.Xml.Serialization;
using NUnit.Framework;
using static MessageTypes.SubscribeEvents;

namespace MessageTypes.Tests
{
    public class EventRuleParserTests
    {
        private static FilterComparison<int, int> Compare(FilterVariable<int>.ValueTypes variable, FilterComparison<int, int>.ComparisonTypes comparison, int value)
        {
            return new FilterComparison<int, int>(new FilterVariable<int>(variable), comparison, new FilterConstant<int>(value));
        }

        private static FilterComparison<int, int> RuleIs(int ruleId)
        {
            return Compare(FilterVariable<int>.ValueTypes.EventRuleId_Int32, FilterComparison<int, int>.ComparisonTypes.Equal, ruleId);
        }

        private static string ToXml(FilterNode node)
        {
            var serializer = new XmlSerializer(typeof(FilterNode));
            using (var writer = new StringWriter())
            {
                serializer.Serialize(writer, node);
                return writer.ToString().Substring(writer.ToString().IndexOf("<Filter", StringComparison.Ordinal));
            }
        }

        [Test]
        public void RuleIdsOfAnOrTreeAreReadFromBase64AndFromXml()
        {
            FilterNode filter = new FilterCombination(
                RuleIs(5),
                FilterCombination.CombinationTypes.Or,
                new FilterCombination(RuleIs(7), FilterCombination.CombinationTypes.Or,
                    Compare(FilterVariable<int>.ValueTypes.SourceId_Int32, FilterComparison<int, int>.ComparisonTypes.Equal, 9)));

            CollectionAssert.AreEqual(new[] { 5, 7 }, FilterNode.ParseStandardToEventRuleIds(filter.ToString()).ToArray());
            CollectionAssert.AreEqual(new[] { 5, 7 }, FilterNode.ParseStandardToEventRuleIds(ToXml(filter)).ToArray());
        }

        [Test]
        public void AndTreesAndOtherComparisonsNameNoRule()
        {
            FilterNode and = new FilterCombination(RuleIs(5), FilterCombination.CombinationTypes.And, RuleIs(7));
            FilterNode notEqual = Compare(FilterVariable<int>.ValueTypes.EventRuleId_Int32, FilterComparison<int, int>.ComparisonTypes.NotEqual, 5);

            CollectionAssert.IsEmpty(FilterNode.ParseStandardToEventRuleIds(and.ToString()));
            CollectionAssert.IsEmpty(FilterNode.ParseStandardToEventRuleIds(notEqual.ToString()));
        }

        [Test]
        public void TextThatIsNoFilterOfThisAssemblyAloneParsesToNothing()
        {
            // A filter node of this assembly that carries a type of another one is refused whole.
            string foreign = new FilterConstant<ArrayList>(new ArrayList { 5 }).ToString();

            Assert.IsNull(FilterNode.Parse(foreign));
            Assert.IsNull(FilterNode.Parse("<NotAFilter/>"));
            Assert.IsNull(FilterNode.Parse("not base64!"));
            CollectionAssert.IsEmpty(FilterNode.ParseStandardToEventRuleIds(""));
        }
    }
}
