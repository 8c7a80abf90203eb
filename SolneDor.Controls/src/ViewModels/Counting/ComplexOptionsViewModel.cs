using System;
using System.Linq;
using SolneDor.Base;
using SolneDor.BusinessLogic;
using SolneDor.BusinessLogic.HeavyweightEntities;

namespace SolneDor.Controls.ViewModels.Counting
{
    /// <summary>
    /// The options of one rule in a complex scenario: the same choices as a simple scenario (period, interval, time
    /// template, average, count restriction), kept per rule that is dragged into the scenario, plus whether it shows
    /// a rule of an existing scenario.
    /// </summary>
    public class ComplexOptionsViewModel : NewScenarioViewModel
    {
        public ComplexOptionsViewModel(Guid installationId)
            : base(installationId)
        {
        }

        /// <summary>A copy that keeps the options when the rule is dropped into the scenario.</summary>
        public ComplexOptionsViewModel(ComplexOptionsViewModel copy)
            : base(copy)
        {
            StartTime = copy.StartTime;
            EndTime = copy.EndTime;
            FixIsSelected = copy.FixIsSelected;
            RuleName = copy.RuleName;
            IsExistingScenario = copy.IsExistingScenario;
            IsScenarioRule = copy.IsScenarioRule;
        }

        public string RuleName { get; set; }

        public bool IsExistingScenario { get; set; }

        public bool IsScenarioRule { get; set; }

        /// <summary>The counting channel that holds the rule (by its unique ID), null when none does.</summary>
        public LightweightEntity GetChannelForRule(VideoAnalysisRule rule)
        {
            return Channels.FirstOrDefault(channel =>
            {
                var entity = EntAgent.GetHeavyweightEntityByID<VcaApiChannelEntity>(channel.ID);
                return entity.Result == Error.OK && entity.ReturnValue.Rules.Any(r => r == rule || r.UniqueID == rule.UniqueID && r.RuleName == rule.RuleName);
            });
        }
    }
}
