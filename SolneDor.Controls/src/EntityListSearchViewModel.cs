/*
 * Runs text search over an entity selection list. Each search moves the selection cyclically to
 * the next row whose name, type, paths or secondary text contain the search string. When the
 * configuration asks for filtered results only, non-matching rows are also hidden. VisibleElements
 * is then rebuilt from the rows still marked visible. An empty search string clears the selection
 * and, in filtered mode, shows every row again.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using SolneDor.Base;
using SolneDor.Controls.ViewModels.ListViewModels;
using SolneDor.Base.Configuration;

namespace SolneDor.Controls
{
    public class EntityListSearchViewModel : AbstractSearchViewModel
    {
        protected readonly EntitySelectionListViewModel ListViewModel;

        /// <summary>
        /// Starts out holding every list element. Afterwards it changes only through
        /// ChangeVisibleElements.
        /// </summary>
        public ObservableCollection<EntitySelectionViewModel> VisibleElements { get; set; }

        public EntityListSearchViewModel(
            EntitySelectionListViewModel viewModel)
        {
            ListViewModel = viewModel;
            SearchCommand = new RelayCommand(
            obj =>
            {
                SearchCommandExecute();
            });
            VisibleElements = new ObservableCollection<EntitySelectionViewModel>();
            VisibleElements.AddRange(ListViewModel.Elements);
        }

        /// <summary>
        /// With no selection, the search starts from the first row and selects it. An empty list
        /// ends the search without any change. Filtering runs after the selection has moved, so a
        /// newly selected match stays visible.
        /// </summary>
        protected override void Search(string searchString, bool jumpToNext)
        {
            //only clear selection
            if (string.IsNullOrEmpty(searchString))
            {
                ListViewModel.SelectedEntry = null;
                //disable filter table when search string is empty and settings is "use filter"
                if (ConfigurationManager.Conf.ShowFilteredSearchResultsOnly)
                {
                    ShowAllRows();
                }
                return;
            }

            EntitySelectionViewModel startRow = ListViewModel.SelectedEntry;
            if (startRow == null)
            {
                if (ListViewModel.Elements.Count == 0)
                {
                    return;
                }
                startRow = ListViewModel.Elements[0];
                ListViewModel.SelectedEntry = startRow;
            }
            Search(searchString, startRow, jumpToNext);

            if (ConfigurationManager.Conf.ShowFilteredSearchResultsOnly)
            {
                ExtendedSearch(searchString);
            }
        }

        /// <summary>
        /// Keeps the current row when it already matches and jumpToNext is false. Otherwise the
        /// scan begins at the row after startRow and wraps past the end. It stops at the first
        /// match or on returning to startRow. Example with rows A, B, C, B selected and jumpToNext
        /// set: C and A are checked, and the loop stops at B. With a single row, the body checks
        /// that row once.
        /// </summary>
        private void Search(string searchString,
            EntitySelectionViewModel startRow, bool jumpToNext)
        {
            //if the currently selected row already matches then do nothing
            if ((ListViewModel.SelectedEntry != null) &&
                (ListViewModel.SelectedEntry.Equals(startRow)) && ContainsText(startRow, searchString) && !jumpToNext)
            {
                return;
            }

            EntitySelectionViewModel nextRow = NextEntitySelectionViewModel(startRow);
            //as long as the switch to the next row does not lead to a full cycle
            do
            {
                //check if the next row matches and return
                if (ContainsText(nextRow, searchString))
                {
                    ListViewModel.SelectedEntry = nextRow;
                    return;
                }
                //jump to next row
                nextRow = NextEntitySelectionViewModel(nextRow);
            } while (!startRow.Equals(nextRow));

            //we wrapped around completely => make sure start row is selected if it matches
            if (!ContainsText(startRow, searchString))
            {
                ListViewModel.SelectedEntry = null;
            }
        }
        /// <summary>
        /// Rows that fail to match are hidden unless selected, and matching rows are shown. A
        /// whitespace-only search string changes no row's visibility but still syncs the visible
        /// collection.
        /// </summary>
        private void ExtendedSearch(string searchString)
        {
            foreach (EntitySelectionViewModel row in ListViewModel.Elements)
            {
                if (!string.IsNullOrWhiteSpace(searchString))
                {
                    //hide rows if search string does not match
                    if (!ContainsText(row, searchString) && !row.IsSelected)
                    {
                        row.IsVisible = false;
                    }
                    // show row
                    else
                    {
                        row.IsVisible = true;
                    }
                }
            }
            ChangeVisibleElements();
        }

        private void ShowAllRows()
        {
            foreach (EntitySelectionViewModel row in ListViewModel.Elements)
            {
                row.IsVisible = true;
            }
            ChangeVisibleElements();
        }

        /// <summary>
        /// Rebuilds the bound collection only when the visible sequence differs. The selected entry
        /// is saved and reassigned around the clear-and-refill, so the rebuild leaves the selection
        /// unchanged.
        /// </summary>
        private void ChangeVisibleElements()
        {
            var filteredSearchResult = ListViewModel.Elements.FindAll(p => p.IsVisible);

            //Check if changes were made and observable collection has to be filled again
            if (!VisibleElements.SequenceEqual(filteredSearchResult))
            {
                var entry = ListViewModel.SelectedEntry;
                VisibleElements.ClearAndAddRange(filteredSearchResult);
                ListViewModel.SelectedEntry = entry;
            }
        }
        /// <summary>
        /// Wraps to the first row after the last. With 3 rows, index 2 plus 1 gives 3, which is
        /// beyond 2, so it becomes 0. A row not in the list has IndexOf -1 and also yields the
        /// first row.
        /// </summary>
        private EntitySelectionViewModel NextEntitySelectionViewModel(
            EntitySelectionViewModel oldRow)
        {
            int index = ListViewModel.Elements.IndexOf(oldRow) + 1;
            if (index > ListViewModel.Elements.Count - 1)
            {
                index = 0;
            }
            return ListViewModel.Elements[index];
        }


        /// <summary>
        /// Case-insensitive substring test under the current culture. Fields are checked in order:
        /// localized name, type, full path, path within branch, then Text2 when it is non-empty.
        /// The check stops at the first hit.
        /// </summary>
        private bool ContainsText(EntitySelectionViewModel row, string searchString)
        {
            bool rowMatches = (row.Entity.LocalizedName.IndexOf(searchString,
                StringComparison.CurrentCultureIgnoreCase)) >= 0;
            if (!rowMatches)
            {
                rowMatches = (row.Type.IndexOf(searchString,
                    StringComparison.CurrentCultureIgnoreCase)) >= 0;
            }
            if (!rowMatches)
            {
                rowMatches = (row.FullPath.IndexOf(searchString,
                    StringComparison.CurrentCultureIgnoreCase)) >= 0;
            }
            if (!rowMatches)
            {
                rowMatches = (row.PathWithinBranch.IndexOf(searchString,
                    StringComparison.CurrentCultureIgnoreCase)) >= 0;
            }
            if (!rowMatches && !string.IsNullOrEmpty(row.Text2))
            {
                rowMatches = (row.Text2.IndexOf(searchString,
                    StringComparison.CurrentCultureIgnoreCase)) >= 0;
            }

            return rowMatches;
        }
    }
}
