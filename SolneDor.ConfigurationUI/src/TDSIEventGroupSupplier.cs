/*
 * Supplies TDSI event group view models and raises GroupsChanged when they change.
 */
using SolneDor.ConfigurationUI.ViewModels.EventInterface;
using System;
using System.Collections.Generic;

namespace SolneDor.ConfigurationUI
{
    public interface TDSIEventGroupSupplier
    {
        event Action GroupsChanged;

        IEnumerable<TDSIEventGroupViewModel> GetGroups();
    }
}
