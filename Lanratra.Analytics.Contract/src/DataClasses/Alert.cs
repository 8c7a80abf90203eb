using System;

namespace Lanratra.Analytics.Contract.DataClasses
{
    /// <summary>Contains further information about a third party triggered event.
    /// For example, it contains the rule that fired.</summary>
    public class Alert
    {
        /// <summary>The id of the Third party rule that triggered the event.</summary>
        public string ThirdPartyRuleId { get; }

        /// <summary>The timestamp of the event.</summary>
        public DateTime TimeStamp { get; }

        /// <param name="thirdPartyId">The id of the Third party rule that triggered the event.</param>
        /// <param name="timeStamp">The timestamp of the event.</param>
        public Alert(string thirdPartyId, DateTime timeStamp)
        {
            // This id is the value that SetLanratraRuleId looks up among the rules' ThirdPartyId
            // values to map an alert to its Lanratra rule id.
            ThirdPartyRuleId = thirdPartyId;
            TimeStamp = timeStamp;
        }
    }
}
