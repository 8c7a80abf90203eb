#region Using directives


#endregion

namespace SolneDor.BusinessLogic.HeavyweightEntities
{
    /// <summary> Holds a analysis rule for an analytics device </summary>
    public class VideoAnalysisRule
    {
        /// <summary>
        /// RuleName starts empty, not null. The three IDs start at -1, meaning not set.
        /// </summary>
        public VideoAnalysisRule()
        {
        }

        /// <summary>
        /// Virtual, so subclasses can compute the name.
        /// </summary>
        public virtual string RuleName 
        {
            get 
            {
                return _rulename; 
            }
            set
            {
                _rulename = value;
            }
        }

        private string _rulename = string.Empty;

        public bool Enabled;

        /// <summary> Video analysis rule defintion </summary>
        public SolneDor.Base.VcaRuleBase RuleDescription = new SolneDor.Base.VcaRuleBase();

        /// <summary> Trigger entity id </summary>
        public long TriggerID = -1;

        /// <summary> Trigger entity id for the calibration task </summary>
        public long TriggerIDCalibration = -1;

        /// <summary> Unique id of the rule </summary>
        public long UniqueID = -1;

        /// <summary> How the rule's count is accumulated in live mode </summary>
        public SolneDor.Base.VcaTypeOfAccumulation TypeOfCountingAccumulationForLiveMode;
    }
}
