/*
 * Pairs a display text with the action that runs for one export choice, and provides a list view
 * model holding such entries.
 */
using System;
using System.Linq.Expressions;
using SolneDor.Controls.ViewModels;
using SolneDor.Base.Configuration;

namespace SolneDor.Controls
{
    public class ExportChoiceEntryListViewModel : AbstractListViewModel<ExportChoiceEntryViewModel>
    {
    }

    public class ExportChoiceEntryViewModel : AbstractViewModel
    {
        public Action ExportAction { get; private set; }

        public ExportChoiceEntryViewModel(string text, Action exportAction)
        {
            Text = text;
            ExportAction = exportAction;
        }
    }
}
