using System.Windows.Input;
using GalaSoft.MvvmLight;

namespace SolneDor.Controls
{
    /// <summary>
    /// A search box over a tree or list: typing searches from the start, the search command
    /// jumps to the next match.
    /// </summary>
    public abstract class AbstractSearchViewModel : ObservableObject
    {
        private string _searchText;

        public string SearchText
        {
            get { return _searchText; }
            set
            {
                if (Set(ref _searchText, value))
                {
                    Search(value, false);
                }
            }
        }

        public ICommand SearchCommand { get; protected set; }

        protected void SearchCommandExecute()
        {
            Search(SearchText, true);
        }

        protected abstract void Search(string searchString, bool jumpToNext);
    }
}
