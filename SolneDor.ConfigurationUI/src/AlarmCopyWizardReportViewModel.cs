/*
 * Copies a list of report lines into an observable collection that a WPF view can bind to.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows;

namespace SolneDor.ConfigurationUI
{
    public class AlarmCopyWizardReportViewModel : DependencyObject
    {
        public ObservableCollection<string> ErrorReport { get; set; }

        public AlarmCopyWizardReportViewModel(List<string> report)
        {
            ErrorReport = new ObservableCollection<string>();

            // Lines keep their order; an empty list leaves the collection empty, and a null list
            // throws here.
            foreach (string item in report)
            {
                ErrorReport.Add(item);
            }
        }
    }
}
