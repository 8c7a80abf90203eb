namespace SolneDor.Controls
{
    using SolneDor.Base;
    using SolneDor.TextResources;
    using System;

    /// <summary>
    /// This class represents a node in the action tree.
    /// </summary>
    public class ActionTreeNodeViewModel : ActivityTreeNodeViewModel
    {
        /// <summary>
        /// Optional extra filter on action types; null accepts every action type.
        /// </summary>
        private Func<EntityType, bool> IsValidAction;

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="rootList">root list</param>
        /// <param name="hideSubBranches">specifies if subbranches should be hidden</param>
        public ActionTreeNodeViewModel(ActionTreeViewModel rootList, bool hideSubBranches, Func<EntityType, bool> isValidAction)
            : this(rootList, hideSubBranches, null, isValidAction)
        {
        }

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="rootList">root list</param>
        /// <param name="hideSubBranches">specifies if subbranches should be hidden</param>
        /// <param name="checkedChanged">checked changed delegate</param>
        public ActionTreeNodeViewModel(ActionTreeViewModel rootList, bool hideSubBranches, Action<ActivityTreeNodeViewModel> checkedChanged, Func<EntityType, bool> isValidAction)
            : base(rootList, hideSubBranches, checkedChanged)
        {
            IsValidAction = isValidAction;
        }

        protected override EntityTreeNodeViewModel CreateNewTreeNodeViewModel()
        {
            // Child nodes receive the same root, callback and filter, so the whole tree applies
            // one action-type rule.
            return new ActionTreeNodeViewModel((ActionTreeViewModel)RootList, HideSubBranches, CheckedChanged, IsValidAction);
        }

        protected override bool IsValidActivityType(EntityType activityType)
        {
            // A type must be ACTION or a subtype of it, and must also pass the filter if one is
            // given; the filter is never called for types that are not actions.
            return IsEqualOrSubtypeOf(EntityType.ACTION, activityType) && (IsValidAction == null || IsValidAction(activityType));
        }
    }
}
