using System.Collections.Generic;

using SolneDor.BusinessLogic;

namespace SolneDor.Controls.ViewModels.EntityTree
{
    /// <summary>
    /// A tooltip provider which creates a tooltip from multiple tooltip providers. Each tooltip is added with a
    /// separator string to the total tooltip for each <see cref="ILightweightEntity"/>.
    /// </summary>
    public class ToolTipProviderComposite : IToolTipProvider
    {
        private readonly IEnumerable<IToolTipProvider> _toolTipProviders;
        /// <param name="toolTipProviders">The enumerable of tooltip providers used to create a combined tooltip</param>
        public ToolTipProviderComposite(IEnumerable<IToolTipProvider> toolTipProviders)
        {
            // The enumerable is kept, not copied, and is enumerated again on every call.
            _toolTipProviders = toolTipProviders;
        }

        /// <inheritdoc/>
        public string GetToolTip(ILightweightEntity entity)
        {
            string toolTip = string.Empty;
            foreach (IToolTipProvider toolTipProvider in _toolTipProviders)
            {
                string providerToolTip = toolTipProvider.GetToolTip(entity);
                // Empty or whitespace tooltips are skipped, so they never leave a dangling
                // separator.
                if (string.IsNullOrWhiteSpace(providerToolTip))
                    continue;

                // The first non-empty tooltip starts the text; later ones follow after ": ", for
                // example "Maker Model: error text".
                if (string.IsNullOrWhiteSpace(toolTip))
                    toolTip = providerToolTip;
                else
                    toolTip += ": " + providerToolTip;
            }

            return toolTip;
        }
    }
}
