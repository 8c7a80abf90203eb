/*
 * Checks event interface item view models and returns a DataValidResult.
 */
using SolneDor.Controls;
using System.Collections.Generic;

namespace SolneDor.ConfigurationUI.ViewModels.EventInterface
{
    public interface ILicenseChecker
    {
        DataValidResult Check(IEnumerable<EventInterfaceItemBaseViewModel> itemViewModels);
    }
}
