using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using GalaSoft.MvvmLight;
using SolneDor.BusinessLogic;
using SolneDor.Controls.ViewModels.EntityTree.Filters;

namespace SolneDor.Controls.ViewModels.EntityTree
{
    /// <summary>
    /// A tree of the entities under the given roots that pass a filter, built once by TreeNodeViewModelBuilder, whose
    /// nodes can be checked; it keeps the checked nodes in the order they were checked.
    /// </summary>
    public class FilterableEntityTreeViewModel : ObservableObject, IDisposable
    {
        private readonly List<TreeNodeViewModel> _checkedNodes = new List<TreeNodeViewModel>();

        public ObservableCollection<TreeNodeViewModel> RootNodes { get; }

        public bool Checkable { get; }

        /// <summary>
        /// Whether the view lets more than one row be selected at once.
        /// </summary>
        public bool IsMultipleSelection { get; }

        public bool ShowListenerSection { get; }

        public FilterableEntityTreeViewModel(List<ILightweightEntity> rootEntities, bool checkable, bool isMultipleSelection,
            IIsCheckableProvider isCheckableProvider, IEnumerable<ILightweightEntity> checkedEntities = null,
            IFilterProvider filterProvider = null, bool showListenerSection = false)
        {
            Checkable = checkable;
            IsMultipleSelection = isMultipleSelection;
            ShowListenerSection = showListenerSection;
            TreeNodeViewModelBuilder builder = new TreeNodeViewModelBuilder(this, rootEntities)
                .WithCheckedEntries(checkedEntities)
                .WithIsCheckableProvider(checkable ? isCheckableProvider : null);
            if (filterProvider != null)
                builder.WithFilter(filterProvider);
            RootNodes = builder.BuildTreeNodeViewModels();
        }

        internal void AddCheckedTreeNode(TreeNodeViewModel node)
        {
            lock (_checkedNodes)
            {
                if (!_checkedNodes.Contains(node))
                    _checkedNodes.Add(node);
            }
        }

        internal void RemoveCheckedTreeNode(TreeNodeViewModel node)
        {
            lock (_checkedNodes)
            {
                _checkedNodes.Remove(node);
            }
        }

        /// <summary>
        /// The checked entities, each with the node it is checked in.
        /// </summary>
        public List<Tuple<ILightweightEntity, TreeNodeViewModel>> GetCheckedEntities()
        {
            lock (_checkedNodes)
            {
                return _checkedNodes.ConvertAll(node => Tuple.Create(node.Entity, node));
            }
        }

        public void Dispose()
        {
            foreach (TreeNodeViewModel node in RootNodes)
                node.Dispose();
        }
    }
}
