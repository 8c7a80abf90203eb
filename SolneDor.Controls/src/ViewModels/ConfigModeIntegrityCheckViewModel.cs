/*
 * Wraps each integrity check result in its own view model. The list is built eagerly in the
 * constructor, so Results is a fixed snapshot of the input sequence.
 */
using System.Collections.Generic;
using System.Linq;

namespace SolneDor.Controls.ViewModels
{
    public class ConfigModeIntegrityCheckViewModel
    {
        public IEnumerable<ConfigModeIntegrityCheckResultViewModel> Results { get; }

        public ConfigModeIntegrityCheckViewModel(IEnumerable<ConfigModeIntegrityCheckResult> models)
        {
            Results = new List<ConfigModeIntegrityCheckResultViewModel>(models.Select(m => new ConfigModeIntegrityCheckResultViewModel(m)));
        }
    }
}
