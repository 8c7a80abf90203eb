/*
 * Supplies unavailable rule view models and raises Updated when they change.
 */
using System;
using System.Collections.Generic;

namespace SolneDor.ConfigurationUI.ViewModels.Analytics
{
    public interface IUnavailableRulesViewModelRepository
    {
        event global::System.Action Updated;
        IEnumerable<UnavailableRuleViewModel> GetAll();
    }
}
