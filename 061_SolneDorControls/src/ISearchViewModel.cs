using System;
using GalaSoft.MvvmLight;
using SolneDor.Controls.ViewModels.ISearch;

namespace SolneDor.Controls
{
    /// <summary>
    /// The image search of a camera tile: whether it is on, the time range it searches, and the
    /// pictures it found, which the main window's search panel lists.
    /// </summary>
    public class ISearchViewModel : ObservableObject
    {
        private bool _isISearchEnabled;
        private DateTime _filterFrom;
        private DateTime _filterTill;

        public ISearchViewModel()
        {
            Results = new ISearchResultListViewModel();
        }

        public ISearchResultListViewModel Results { get; private set; }

        public bool IsISearchEnabled
        {
            get { return _isISearchEnabled; }
            set { Set(ref _isISearchEnabled, value); }
        }

        public DateTime FilterFrom
        {
            get { return _filterFrom; }
            set { Set(ref _filterFrom, value); }
        }

        public DateTime FilterTill
        {
            get { return _filterTill; }
            set { Set(ref _filterTill, value); }
        }

        public void JumpToSelectedResultInArchive()
        {
            Results.JumpToSelectedResultInArchive();
        }
    }
}
