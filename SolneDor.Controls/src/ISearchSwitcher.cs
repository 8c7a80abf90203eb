using SolneDor.Controls.ViewModels;

namespace SolneDor.Controls
{
    /// <summary>
    /// Hands the main window's image search panel to another tile's search; the search it showed
    /// before is turned off.
    /// </summary>
    public class ISearchSwitcher
    {
        public void Switch(VmsMainWindowViewModel mainWindow, ISearchViewModel newISearchViewModel)
        {
            var oldISearchViewModel = mainWindow.ISearch;
            if (oldISearchViewModel == newISearchViewModel)
            {
                return;
            }
            if (oldISearchViewModel != null)
            {
                oldISearchViewModel.IsISearchEnabled = false;
            }
            mainWindow.ISearch = newISearchViewModel;
        }
    }
}
