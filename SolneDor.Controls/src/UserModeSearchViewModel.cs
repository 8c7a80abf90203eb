/*
 * Searches a user entity tree for nodes whose text contains the search string. The selection moves
 * forward through visible nodes and wraps across roots until it finds a match or comes back to
 * where it started. Before the first search of a session, the set of expanded nodes is
 * snapshotted, and ShowAllNodes later restores that expansion and ends the session. In filtered
 * mode (ShowFilteredSearchResultsOnly), ExtendedSearch also hides every non-matching node and
 * reveals the ancestors of matches. SelectNode records the expansion states it changes and
 * restores them on the next match, so only the path to the latest match stays opened by the
 * search.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SolneDor.Controls.ViewModels.TreeViews;
using SolneDor.Base.Configuration;

namespace SolneDor.Controls
{
    public class UserModeSearchViewModel : AbstractSearchViewModel
    {
        #region FIELDS

        private readonly UserEntityTreeViewModel _treeViewModel;
        /// <summary>
        /// True while a search session is running. The expansion snapshot is taken only while this
        /// is false, and ShowAllNodes sets it back to false.
        /// </summary>
        private bool _startOfSearch;
        /// <summary>
        /// Nodes that were expanded when the current search session began. ShowAllNodes uses this
        /// list to put the tree's expansion back.
        /// </summary>
        private List<EntityTreeNodeViewModel> _expandedTreeNodesBeforeSearch = new List<EntityTreeNodeViewModel>();
        /// <summary>
        /// The last match and each of its ancestors, each paired with its IsExpanded value from
        /// before SelectNode expanded it, so the next SelectNode call can restore those values.
        /// </summary>
        private readonly List<Tuple<EntityTreeNodeViewModel, bool>> _relativesLastNodeFound = new List<Tuple<EntityTreeNodeViewModel, bool>>();
        #endregion FIELDS
        #region CONSTRUCTOR

        public UserModeSearchViewModel(UserEntityTreeViewModel viewModel)
        {
            _treeViewModel = viewModel;
            SearchCommand = new Base.RelayCommand(obj => this.SearchCommandExecute());
        }

        #endregion CONSTRUCTOR

        #region METHODS
        /// <summary>
        /// Re-applies the current search after the filtering mode changes. Leaving filtered mode
        /// unhides everything and restores expansion. A non-empty search text is then searched
        /// again with jumpToNext false, so a selection that still matches is kept rather than
        /// advanced.
        /// </summary>
        public void SearchModeChanged()
        {
            if (!Base.Configuration.ConfigurationManager.Conf.ShowFilteredSearchResultsOnly)
            {
                ShowAllNodes();
            }

            if (!string.IsNullOrWhiteSpace(SearchText))
            {
                Search(SearchText, false);
            }
        }
        
        private void ShowAllNodes()
        {
            // Every hidden node is unhidden first, so the walk below reaches the whole tree. Each
            // visited node is then expanded only if it appears in the snapshot and collapsed
            // otherwise.
            EntityTreeViewModelExtensions.FindAllNodes(_treeViewModel, m => { return !m.IsVisible; }, true).
                 ForEach(n => { n.IsVisible = true; });

            var node = _treeViewModel.Roots.First();
            while (node != null)
            {
                if(_expandedTreeNodesBeforeSearch.Contains(node))
                {
                    node.IsExpanded = true;
                }
                else
                {
                    node.IsExpanded = false;
                }
                node = _treeViewModel.NextVisibleNode(node, true);
            }

            // Ends the session, so the next non-empty search takes a fresh snapshot of expanded
            // nodes.
            _startOfSearch = false;
        }


        /// <summary>
        /// Filtering pass: each node whose text does not contain the search string (both sides
        /// lowercased) is hidden. Each matching node is shown, and all of its ancestors are made
        /// visible and expanded.
        /// </summary>
        private void ExtendedSearch(string searchString)
        {
            // Nodes hidden by an earlier, narrower search are shown again so the walk reaches them.
            EntityTreeViewModelExtensions.FindAllNodes(_treeViewModel, m => { return !m.IsVisible; }, true).
                 ForEach(n => { n.IsVisible = true; });

            for (int i = 0; i < _treeViewModel.Roots.Count; i++)
            {
                var node = _treeViewModel.Roots[i];

                // With an empty string no node is hidden, so the tree stays fully visible after
                // the unhide step above.
                if (searchString != "")
                {
                    while (node != null)
                    {
                        if (!node.Text.ToLower().Contains(searchString.ToLower()))
                        {
                            node.IsVisible = false;
                        }
                        else
                        {
                            node.IsVisible = true;

                            var parent = node.Parent;
                            while (parent != null)
                            {
                                parent.IsVisible = true;
                                parent.IsExpanded = true;

                                // A node that is its own parent would make this climb loop
                                // forever, so the climb stops at that node.
                                if (parent.Equals(parent.Parent))
                                {
                                    parent = null; // prevent cycle refs 
                                }
                                else
                                {
                                    parent = parent.Parent;
                                }
                            }
                        }

                        node = _treeViewModel.NextVisibleNode(node, true);
                    }
                }
            }
        }

        protected override void Search(string searchString, bool jumpToNext)
        {
            var configuration = ConfigurationManager.Conf;

            // An empty search moves the selection to the first root. The selected node, or the
            // first root when nothing is selected, is passed as the node to deselect, and the
            // first root is selected. In filtered mode the full tree and its earlier expansion are
            // then restored.
            if (string.IsNullOrEmpty(searchString))
            {
                EntityTreeNodeViewModel selectedNode = _treeViewModel.FindSelectedNode();
                EntityTreeNodeViewModel rootNode = _treeViewModel.Roots.First();

                if (selectedNode == null)
                {
                    selectedNode = rootNode;
                }

                SelectNode(selectedNode, rootNode);

                // Filter is searchText so remove it and show all user node's children again
                if (configuration.ShowFilteredSearchResultsOnly)
                {
                    ShowAllNodes();
                }
            }
            else
            {
                if (!_startOfSearch)
                {
                    // The snapshot is taken once per session, before any search expands or hides
                    // nodes, so ShowAllNodes can undo both.
                    _expandedTreeNodesBeforeSearch = _treeViewModel.FindAllNodes(n => { return n.IsExpanded; }, false);
                    _startOfSearch = true;
                }

                EntityTreeNodeViewModel searchStartNode = _treeViewModel.FindSelectedNode();
                // With nothing selected, the walk starts from the first root, which is marked
                // selected so the early-return check in the walk can apply to it.
                if (searchStartNode == null)
                {
                    searchStartNode = _treeViewModel.Roots.First();
                    searchStartNode.IsSelected = true;
                }
                Search(searchString, searchStartNode, jumpToNext);
                if (configuration.ShowFilteredSearchResultsOnly)
                {
                    ExtendedSearch(searchString);
                }
            }
        }

        /// <summary>
        /// Walks forward from startNode. When NextVisibleNode returns null, the walk jumps to the
        /// next root, wrapping from the last to the first, and tests that root itself. It stops at
        /// the first node that matches, or when it arrives back at startNode, leaving the selection
        /// unchanged. Example: with roots R0, R1, R2 and startNode as the last visible node under
        /// R2, the next node is null, index 2 wraps to 0, and R0 is tested next.
        /// </summary>
        private void Search(string searchString, EntityTreeNodeViewModel startNode, bool jumpToNext)
        {
            // If startNode is already selected
            if (startNode.IsSelected && _treeViewModel.SelectedEntry.Equals(startNode) &&
                ContainsText(startNode, searchString) && !jumpToNext)
            {
                // startNode is already the selected entry, still matches, and no jump was
                // requested, so the current match is kept as it is.
                return;
            }

            var node = GetRoot(startNode);
            // GetCurrentRootIndex returns -1 for a root not found in Roots, and
            // GetNextRootIndex(-1) then yields 0.
            int currentRootNodeIndex = GetCurrentRootIndex(node);
            EntityTreeNodeViewModel previousNode = startNode;

            // First roots child is next found node
            EntityTreeNodeViewModel currentNode = _treeViewModel.NextVisibleNode(previousNode, true);

            if (currentNode == null)
            {
                currentRootNodeIndex = GetNextRootIndex(currentRootNodeIndex);
                currentNode = _treeViewModel.Roots[currentRootNodeIndex];
            }
            // Search all roots starting from selected node or from root
            do
            {
                // If current node contains search string 
                if (ContainsText(currentNode, searchString))
                {
                    // The original selection, startNode, is passed as the old node to deselect.
                    SelectNode(startNode, currentNode);
                    return;
                }
                else
                {
                    previousNode = currentNode;
                    currentNode = _treeViewModel.NextVisibleNode(previousNode, true);
                    if (currentNode == null)
                    {
                        currentRootNodeIndex = GetNextRootIndex(currentRootNodeIndex);
                        currentNode = _treeViewModel.Roots[currentRootNodeIndex];
                    }
                }
            }
            while (previousNode != null && currentNode != null && !startNode.Equals(currentNode));
        }

        /// <summary>
        /// Linear scan of Roots using Equals. Setting i to Count ends the loop at the first hit.
        /// Returns -1 when no root matches.
        /// </summary>
        private int GetCurrentRootIndex(EntityTreeNodeViewModel currentRoot)
        {
            int currentRootIndex = -1;
            for (int i = 0; i < _treeViewModel.Roots.Count; i++)
            {
                if (_treeViewModel.Roots[i].Equals(currentRoot))
                {
                    currentRootIndex = i;
                    i = _treeViewModel.Roots.Count;
                }
            }
            return currentRootIndex;
        }

        /// <summary>
        /// Wraps past the last root: with 3 roots, index 2 gives 0, and -1 gives 0.
        /// </summary>
        private int GetNextRootIndex(int currentRootNodeIndex)
        {
            int nextRootNodeIndex = currentRootNodeIndex + 1;

            if (nextRootNodeIndex < _treeViewModel.Roots.Count)
            {
                return nextRootNodeIndex;
            }
            else
            {
                return 0;
            }
        }

        /// <summary>
        /// Checks whether node contains searchString at any place
        /// </summary>
        /// <param name="node">Actual node</param>
        /// <param name="searchString">String to search in node</param>
        /// <returns>True, if node contains searchString, else false</returns>
        private bool ContainsText(EntityTreeNodeViewModel node, string searchString)
        {
            // The comparison is culture-aware and case-insensitive. An empty searchString matches
            // every node, because IndexOf then returns 0.
            return node.Text.IndexOf(searchString, StringComparison.CurrentCultureIgnoreCase) >= 0;
        }

        /// <summary>
        /// Selects new node as highlighted and deselects old one. Also expands all possible nodes to show new one.
        /// </summary>
        /// <param name="oldNode">Old (selected) node</param>
        /// <param name="newNode">New node</param>
        private void SelectNode(EntityTreeNodeViewModel oldNode, EntityTreeNodeViewModel newNode)
        {
            // Previous states are restored before new ones are recorded. If the new path shares
            // ancestors with the previous one, their recorded state is then the one from before
            // the search expanded them.
            foreach (Tuple<EntityTreeNodeViewModel, bool> node in _relativesLastNodeFound)
            {
                node.Item1.IsExpanded = node.Item2;
            }

            _relativesLastNodeFound.Clear();

            // The new node's own state is recorded for restoring later, but only its ancestors are
            // expanded here.
            _relativesLastNodeFound.Add(new Tuple<EntityTreeNodeViewModel, bool>(newNode, newNode.IsExpanded));

            var parentNode = newNode.Parent;

            while (parentNode != null)
            {
                _relativesLastNodeFound.Add(new Tuple<EntityTreeNodeViewModel, bool>(parentNode, parentNode.IsExpanded));
                parentNode.IsExpanded = true;
                parentNode = parentNode.Parent;
            }

            // Deselect must come before select: DeselectNode sets SelectedEntry to null, so the
            // reverse order would leave no selected entry, even when oldNode and newNode are the
            // same node.
            DeselectNode(oldNode);
            SelectNode(newNode);
        }

        /// <summary>
        /// Deselects node and resets treeview if necessarry.
        /// </summary>
        /// <param name="node">Node which will be deselected</param>
        private void DeselectNode(EntityTreeNodeViewModel node)
        {
            node.IsSelected = false;
            _treeViewModel.SelectedEntry = null;
        }

        /// <summary>
        /// Selects node.
        /// </summary>
        /// <param name="node">Node which will be selected</param>
        private void SelectNode(EntityTreeNodeViewModel node)
        {
            node.IsSelected = true;
            _treeViewModel.SelectedEntry = node;
        }

        /// <summary>
        /// Gets a nodes root.
        /// </summary>
        /// <param name="node">Node from which root will be returned</param>
        /// <returns>Root of node</returns>
        private EntityTreeNodeViewModel GetRoot(EntityTreeNodeViewModel node)
        {
            // Climbs Parent links until one is null. A node without a parent is returned as its
            // own root.
            var p = node.Parent;
            var ret = node;
            while (p != null)
            {
                ret = p;
                p = p.Parent;
            }
            return ret;
        }

        #endregion METHODS
    }
}
