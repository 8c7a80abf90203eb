namespace SolneDor.Controls
{
    using SolneDor.Base;
    using System;

    /// <summary>
    /// Trigger tree node view model
    /// </summary>
    public class TriggerTreeNodeViewModel : ActivityTreeNodeViewModel
    {
        /// <summary>
        /// Optional filter applied on top of the trigger type check; null means every trigger type
        /// is accepted.
        /// </summary>
        private Func<EntityType, bool> IsValidTrigger;

        /// <summary>
        /// Initializes a new instance of the <see cref="TriggerTreeNodeViewModel"/> class.
        /// </summary>
        /// <param name="rootList">The root list.</param>
        /// <param name="hideSubBranches">If <c>true</c> sub branches are allowed to be hidden; otherwise <c>false</c>.</param>
        /// <param name="isValidTrigger">Optional filter that returns <c>true</c> if a type is a valid trigger; otherwise <c>false</c>.</param>
        public TriggerTreeNodeViewModel(TriggerTreeViewModel rootList, bool hideSubBranches, Func<EntityType, bool> isValidTrigger)
            : this(rootList, hideSubBranches, null, isValidTrigger)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="TriggerTreeNodeViewModel"/> class.
        /// </summary>
        /// <param name="rootList">The root list.</param>
        /// <param name="hideSubBranches">If <c>true</c> sub branches are allowed to be hidden; otherwise <c>false</c>.</param>
        /// <param name="checkedChanged">Action which should be called when IsChecked of a Tree Node changes</param>
        /// <param name="isValidTrigger">Optional filter that returns <c>true</c> if a type is a valid trigger; otherwise <c>false</c>.</param>
        public TriggerTreeNodeViewModel(TriggerTreeViewModel rootList, bool hideSubBranches, Action<ActivityTreeNodeViewModel> checkedChanged, Func<EntityType, bool> isValidTrigger)
            : base(rootList, hideSubBranches, checkedChanged)
        {
            // Kept so child nodes created from this node inherit the same filter.
            IsValidTrigger = isValidTrigger;
        }

        /// <summary>
        /// Child nodes are built as trigger nodes with the same root, hiding flag, callback and
        /// filter, so the whole subtree applies one rule.
        /// </summary>
        protected override EntityTreeNodeViewModel CreateNewTreeNodeViewModel()
        {
            // The cast holds because both constructors only take a TriggerTreeViewModel as the
            // root list.
            return new TriggerTreeNodeViewModel((TriggerTreeViewModel)RootList, HideSubBranches, CheckedChanged, IsValidTrigger);
        }

        /// <summary>
        /// A type is shown only if it is OspTrigger or a subtype, and the caller filter, when set,
        /// also accepts it.
        /// </summary>
        protected override bool IsValidActivityType(EntityType activityType)
        {
            // The subtype check runs first, so the filter is never asked about non-trigger types.
            return IsEqualOrSubtypeOf(EntityTypes.OspTrigger, activityType) && (IsValidTrigger == null || IsValidTrigger(activityType));
        }
    }
}
