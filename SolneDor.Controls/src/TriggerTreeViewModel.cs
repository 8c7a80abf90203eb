namespace SolneDor.Controls
{
    using SolneDor.Base;
    using System;

    /// <summary>
    /// Trigger tree view model
    /// </summary>
    public class TriggerTreeViewModel : ActivityTreeViewModel
    {
        /// <summary>
        /// Optional trigger filter passed to every node this tree creates; null accepts all trigger
        /// types.
        /// </summary>
        private Func<EntityType, bool> IsValidTrigger;

        /// <summary>
        /// Initializes a new instance of the <see cref="TriggerTreeViewModel"/> class.
        /// </summary>
        /// <param name="allowMultiCheck">If <c>true</c> multicheck is allowed; otherwise <c>false</c></param>
        /// <param name="hideSubBranches">If <c>true</c> sub branches are allowed to be hidden; otherwise <c>false</c>.</param>
        /// <param name="isValidTrigger">Optional filter that returns <c>true</c> if a type is a valid trigger; otherwise <c>false</c>.</param>
        public TriggerTreeViewModel(bool allowMultiCheck, bool hideSubBranches, Func<EntityType, bool> isValidTrigger)
            : this(allowMultiCheck, hideSubBranches, null, isValidTrigger)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="TriggerTreeViewModel"/> class.
        /// </summary>
        /// <param name="allowMultiCheck">If <c>true</c> multicheck is allowed; otherwise <c>false</c></param>
        /// <param name="hideSubBranches">If <c>true</c> sub branches are allowed to be hidden; otherwise <c>false</c>.</param>
        /// <param name="checkedChanged">Action which should be called when IsChecked of a Tree Node changes</param>
        /// <param name="isValidTrigger">Optional filter that returns <c>true</c> if a type is a valid trigger; otherwise <c>false</c>.</param>
        public TriggerTreeViewModel(bool allowMultiCheck, bool hideSubBranches, Action<ActivityTreeNodeViewModel> checkedChanged, Func<EntityType, bool> isValidTrigger)
            : base(allowMultiCheck, hideSubBranches, checkedChanged)
        {
            // Stored so root nodes built later still get the filter, even though the base
            // constructor never sees it.
            IsValidTrigger = isValidTrigger;
        }

        /// <summary>
        /// Root nodes are trigger nodes that share this tree's hiding flag, callback and filter, so
        /// only trigger types appear from the top level down.
        /// </summary>
        protected override EntityTreeNodeViewModel CreateEntityTreeNodeViewModel()
        {
            return new TriggerTreeNodeViewModel(this, HideSubBranches, CheckedChanged, IsValidTrigger);
        }
    }
}
