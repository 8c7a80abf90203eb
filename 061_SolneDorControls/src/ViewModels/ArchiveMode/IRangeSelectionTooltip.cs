using System.Timers;

using SolneDor.Base;
using SolneDor.BusinessLogic.Advanced;
using SolneDor.Controls.Resources.Common;
using SolneDor.Controls.ViewModels.Configuration;
using SolneDor.Controls.ViewModels.GridObject;
using SolneDor.Controls.ViewModels.TreeViews;

using SolneDor.TextResources.Controls;

namespace SolneDor.Controls.ViewModels.ArchiveMode
{
    /// <summary>
    /// Builds the tooltip text for the current selected range of one media source.
    /// </summary>
    internal interface IRangeSelectionTooltip
    {
        string Get(IArchiveMediaSourceViewModel mediaSource);
    }
}
