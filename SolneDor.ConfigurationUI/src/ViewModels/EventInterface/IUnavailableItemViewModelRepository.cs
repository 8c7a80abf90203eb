/*
 * Supplies unavailable item view models and raises Updated when they change.
 */
using System;
using System.Collections.Generic;

namespace SolneDor.ConfigurationUI.ViewModels.EventInterface
{
    public interface IUnavailableItemViewModelRepository
    {
        event global::System.Action Updated;
        IEnumerable<UnavailableItemViewModel> GetAll();
    }
}
