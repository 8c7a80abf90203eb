using System.Windows;
using SolneDor.Controls;

namespace SolneDor.ConfigurationUI
{
    /// <summary>
    /// A checkable list of scheme names, as returned by CalendarImport.Parse, with an option to
    /// replace existing calendar entries.
    /// </summary>
    public class CalendarImportViewModel : GenericCheckableListViewModel<string>
    {
        public static readonly DependencyProperty ReplaceExistingEntriesProperty =
            DependencyProperty.Register("ReplaceExistingEntries", typeof(bool), typeof(CalendarImportViewModel), new UIPropertyMetadata(false));

        /// <summary>
        /// If set, exisiting entries will be overwritten.
        /// </summary>
        public bool ReplaceExistingEntries
        {
            get { return (bool)GetValue(ReplaceExistingEntriesProperty); }
            set { SetValue(ReplaceExistingEntriesProperty, value); }
        }
    }
}
