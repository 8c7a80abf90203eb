/*
 * Contract that builds a tooltip string from one archive media source view model, read through
 * that interface alone.
 */
using System.Timers;

using SolneDor.Base;
using SolneDor.Controls.ViewModels.Configuration;
using SolneDor.Controls.ViewModels.GridObject;
using SolneDor.Controls.ViewModels.TreeViews;


namespace SolneDor.Controls.ViewModels.ArchiveMode
{
    internal interface IRangeSelectionTooltip
    {
        string Get(IArchiveMediaSourceViewModel mediaSource);
    }
}
