/*
 * A checkable list of strings for calendar import, plus one flag whose setter goes through the
 * base Set method.
 */
using System.Windows;
using SolneDor.Controls;

namespace SolneDor.ConfigurationUI
{
    public class CalendarImportViewModel : GenericCheckableListViewModel<string>
    {
        private bool _replaceExistingEntries;

        /// <summary>
        /// If set, exisiting entries will be overwritten.
        /// </summary>
        public bool ReplaceExistingEntries
        {
            get { return _replaceExistingEntries; }
            set { Set(ref _replaceExistingEntries, value); }
        }
    }
}
