namespace SolneDor.Base
{
    /// <summary>
    /// Container that yields the count of rule triggers for a certain rule within a given range.
    /// </summary>
    public class VcaRuleCountWithinRange
    {
        /// <summary>
        /// -1 is the unset value for every id, count and time field.
        /// </summary>
        public string RuleName = "";

        /// <summary>
        /// ID of rule trigger.
        /// </summary>
        public long TriggerID = -1L;

        public long ChannelID = -1L;
        public long CameraID = -1L;
        public long RuleID = -1L;

        /// <summary>
        /// Neither constructor sets Count or TimeOfLastUpdateFromServerAsLong, so both stay -1
        /// until assigned.
        /// </summary>
        public long Count = -1L;

        public long StartTimeAsLong = -1L;
        public long EndTimeAsLong = -1L;
        public long TimeOfLastUpdateFromServerAsLong = -1L;

        public VcaTypeOfAccumulation TypeOfAccumuluation;

        /// <summary>
        /// Initializes an instance of the VcaRuleCountWithinRange class.
        /// </summary>
        public VcaRuleCountWithinRange()
        {
        }

        /// <summary>
        /// The parameters take ruleID before ruleTriggerID and cameraID before channelID, which
        /// differs from the field order.
        /// </summary>
        public VcaRuleCountWithinRange(string ruleName, long ruleID, long ruleTriggerID, long cameraID, long channelID,
                               long startTime, long endTime, VcaTypeOfAccumulation typeOfAccumuluation)
        {
            this.RuleName = ruleName;
            this.RuleID = ruleID;
            this.TriggerID = ruleTriggerID;
            this.CameraID = cameraID;
            this.ChannelID = channelID;
            this.StartTimeAsLong = startTime;
            this.EndTimeAsLong = endTime;
            this.TypeOfAccumuluation = typeOfAccumuluation;
        }
    }
}
