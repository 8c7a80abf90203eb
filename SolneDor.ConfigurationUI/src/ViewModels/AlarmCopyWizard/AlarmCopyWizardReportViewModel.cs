/*
 * Copies a list of report lines into an observable collection that a view can bind to; the list is
 * read once in the constructor, so later changes to it are not shown.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows;

namespace SolneDor.ConfigurationUI.ViewModels.AlarmCopyWizard
{
    public class AlarmCopyWizardReportViewModel : DependencyObject
    {
        public ObservableCollection<string> ErrorReport { get; set; }

        public AlarmCopyWizardReportViewModel(List<string> report)
        {
            ErrorReport = new ObservableCollection<string>();

            foreach (string entry in report)
            {
                this.ErrorReport.Add(entry);
            }
        }


    }
}
