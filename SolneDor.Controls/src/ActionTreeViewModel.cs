namespace SolneDor.Controls
{
    using SolneDor.Base;
    using System;

    /// <summary>
    /// This class represents the treeview for action selection
    /// </summary>
    public class ActionTreeViewModel : ActivityTreeViewModel
    {
        /// <summary>
        /// Filter passed on to every node; null allows every action subtype.
        /// </summary>
        private Func<EntityType, bool> IsValidAction;

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="allowMultiCheck">specifies if multiple items can be checked</param>
        /// <param name="hideSubBranches">specifies if the subbranches should be hidden</param>
        public ActionTreeViewModel(bool allowMultiCheck, bool hideSubBranches, Func<EntityType, bool> isValidAction)
            : this(allowMultiCheck, hideSubBranches, null, isValidAction)
        {
        }

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="allowMultiCheck">specifies if multiple items can be checked</param>
        /// <param name="hideSubBranches">specifies if the subbranches should be hidden</param>
        /// <param name="checkedChanged">changes the checked status</param>
        public ActionTreeViewModel(bool allowMultiCheck, bool hideSubBranches, Action<ActivityTreeNodeViewModel> checkedChanged, Func<EntityType, bool> isValidAction)
            : base(allowMultiCheck, hideSubBranches, checkedChanged)
        {
            IsValidAction = isValidAction;
        }

        /// <summary>
        /// The root creates action nodes that carry this tree's filter, and
        /// CreateNewTreeNodeViewModel in each node passes it on to the children.
        /// </summary>
        protected override EntityTreeNodeViewModel CreateEntityTreeNodeViewModel()
        {
            return new ActionTreeNodeViewModel(this, HideSubBranches, CheckedChanged, IsValidAction);
        }
    }
}
