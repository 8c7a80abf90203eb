using System;
using SolneDor.BusinessLogic;
using SolneDor.Base;
using EntityType = SolneDor.Base.EntityType;
using SolneDor.Controls.ViewModels.EntityTree.Filters;

namespace SolneDor.Controls.ViewModels.TreeViews
{
    /// <summary>
    /// View model for a node of action tree.
    /// </summary>
    public class ActionTreeNodeViewModel : ActivityTreeNodeViewModel
    {
        /// <summary>
        /// May be null, in which case every action-type entity is accepted.
        /// </summary>
        private readonly IFilterProvider _filterProvider;

        /// <summary>
        /// Creates a view model for a node of action tree.
        /// </summary>
        /// <param name="rootList">The root list of the tree of this node</param>
        /// <param name="hideSubBranches"><c>true</c> to hide actions of sub branches</param>
        /// <param name="filterProvider">An optional filter for the actions</param>
        public ActionTreeNodeViewModel(ActionTreeViewModel rootList, bool hideSubBranches, IFilterProvider filterProvider)
            : this(rootList, hideSubBranches, null, filterProvider)
        {

        }

        /// <summary>
        /// Creates a view model for a node of action tree.
        /// </summary>
        /// <param name="rootList">The root list of the tree of this node</param>
        /// <param name="hideSubBranches"><c>true</c> to hide actions of sub branches</param>
        /// <param name="checkedChanged">An action to perform if the check status changes</param>
        /// <param name="filterProvider">An optional filter for the actions</param>
        public ActionTreeNodeViewModel(ActionTreeViewModel rootList, bool hideSubBranches, Action<ActivityTreeNodeViewModel> checkedChanged, IFilterProvider filterProvider)
            : base(rootList, hideSubBranches, checkedChanged)
        {
            _filterProvider = filterProvider;
        }

        /// <summary>
        /// The form in which the configuration pages give their action filter: a check of the entity type.
        /// </summary>
        public ActionTreeNodeViewModel(ActionTreeViewModel rootList, bool hideSubBranches, Func<EntityType, bool> isValidAction)
            : this(rootList, hideSubBranches, null, EntityTypePredicateFilterProvider.From(isValidAction))
        {
        }

        public ActionTreeNodeViewModel(ActionTreeViewModel rootList, bool hideSubBranches, Action<ActivityTreeNodeViewModel> checkedChanged, Func<EntityType, bool> isValidAction)
            : this(rootList, hideSubBranches, checkedChanged, EntityTypePredicateFilterProvider.From(isValidAction))
        {
        }

        /// <summary>
        /// Creates a sub node for this node.
        /// </summary>
        /// <returns>The <see cref="ActionTreeNodeViewModel"/> sub node</returns>
        protected override EntityTreeNodeViewModel CreateNewTreeNodeViewModel()
        {
            // Sub nodes get the same root list, sub-branch setting, callback and filter, so the
            // whole subtree follows the same rules.
            return new ActionTreeNodeViewModel((ActionTreeViewModel)RootList, HideSubBranches, CheckedChanged, _filterProvider);
        }

        /// <inheritdoc />
        protected override bool IsValidActivityType(LightweightEntity entity)
        {
            // The filter can only narrow the set of actions, never widen it: an entity must be an
            // Action first.
            return entity.IsEqualOrSubtypeOf(EntityType.Action)
                && (_filterProvider == null || _filterProvider.IsValid(entity));
        }
    }

    /// <summary>
    /// View model for the tree of actions.
    /// </summary>
    public class ActionTreeViewModel : ActivityTreeViewModel
    {
        /// <summary>
        /// Create a view model for the actions tree.
        /// </summary>
        /// <param name="allowMultiCheck"><c>true</c> to allow the check state for multiple actions, <c>false</c> to allow the check state for one item only</param>
        /// <param name="hideSubBranches"><c>true</c> to hide actions of sub branches</param>
        /// <param name="filterProvider">An optional filter for the actions</param>
        public ActionTreeViewModel(bool allowMultiCheck, bool hideSubBranches, IFilterProvider filterProvider)
            : this(allowMultiCheck, hideSubBranches, null, filterProvider)
        {

        }

        /// <summary>
        /// Create a view model for the actions tree.
        /// </summary>
        /// <param name="allowMultiCheck"><c>true</c> to allow the check state for multiple actions, <c>false</c> to allow the check state for one item only</param>
        /// <param name="hideSubBranches"><c>true</c> to hide actions of sub branches</param>
        /// <param name="checkedChanged">An action to perform if the check status changes</param>
        /// <param name="filterProvider">An optional filter for the actions</param>
        public ActionTreeViewModel(bool allowMultiCheck, bool hideSubBranches, Action<ActivityTreeNodeViewModel> checkedChanged, IFilterProvider filterProvider)
            : base(allowMultiCheck, hideSubBranches, checkedChanged)
        {
            // Kept on the tree so that the root node and, through it, every sub node use the same
            // filter.
            FilterProvider = filterProvider;
        }

        /// <summary>
        /// The form in which the configuration pages give their action filter: a check of the entity type.
        /// </summary>
        public ActionTreeViewModel(bool allowMultiCheck, bool hideSubBranches, Func<EntityType, bool> isValidAction)
            : this(allowMultiCheck, hideSubBranches, null, EntityTypePredicateFilterProvider.From(isValidAction))
        {
        }

        public ActionTreeViewModel(bool allowMultiCheck, bool hideSubBranches, Action<ActivityTreeNodeViewModel> checkedChanged, Func<EntityType, bool> isValidAction)
            : this(allowMultiCheck, hideSubBranches, checkedChanged, EntityTypePredicateFilterProvider.From(isValidAction))
        {
        }

        /// <summary>
        /// Creates a root node for this tree
        /// </summary>
        /// <returns>The <see cref="ActionTreeNodeViewModel"/> root node</returns>
        protected override EntityTreeNodeViewModel CreateEntityTreeNodeViewModel()
        {
            return new ActionTreeNodeViewModel(this, HideSubBranches, CheckedChanged, FilterProvider);
        }

        public IFilterProvider FilterProvider { get; }
    }
}
