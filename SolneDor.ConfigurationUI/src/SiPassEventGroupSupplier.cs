/*
 * Supplies SiPass event group view models and raises an event when they change.
 */
using System;
using System.Collections.Generic;

namespace SolneDor.ConfigurationUI
{
    public interface SiPassEventGroupSupplier
    {
        event Action GroupsChanged;
        IEnumerable<SiPassEventGroupViewModel> GetGroups();
    }
}
