using System.Collections.Generic;
using SolneDor.Base;
using SolneDor.BusinessLogic.HeavyweightEntities;

namespace SolneDor.ConfigurationUI.ViewModels.Analytics
{
    /// <summary>
    /// Builds the list of unavailable rules shown for one analytics channel and raises Updated whenever that list has
    /// been rebuilt.
    /// </summary>
    public class UnavailableRulesViewModelRepository : IUnavailableRulesViewModelRepository
    {
        private readonly List<UnavailableRuleViewModel> _rules = new List<UnavailableRuleViewModel>();

        public event global::System.Action Updated;

        /// <summary>
        /// Rebuilds the list from the channel's unavailable rules.
        /// </summary>
        public void Update(VcaApiChannelEntity channel)
        {
            _rules.Clear();
            foreach (VcaUnavailableRule unavailableRule in channel.UnavailableRules)
            {
                _rules.Add(new UnavailableRuleViewModel
                {
                    ThirdPartyId = unavailableRule.Rule.ThirdPartyID,
                    Name = unavailableRule.Rule.RuleName,
                    UnavailableSince = TimeConversion.LongToDateTime(unavailableRule.UnavaibleSinceTimeStamp)
                });
            }
            Updated?.Invoke();
        }

        public IEnumerable<UnavailableRuleViewModel> GetAll()
        {
            return _rules;
        }
    }
}
