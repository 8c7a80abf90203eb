/*
 * Holds the roots of an activity tree and creates each root node with this tree's multi-check
 * flag, sub-branch setting and checked callback, which those nodes pass on to their children.
 * UncheckAll, CollapseAll and ExpandAllChecked forward to every root, and the roots then act on
 * their own descendants.
 */
using System;

namespace SolneDor.Controls
{
    public class ActivityTreeViewModel : ExtendedEntityTreeViewModel
    {

        protected bool HideSubBranches;

        public bool AllowMultiCheck { get; private set; }
        protected Action<ActivityTreeNodeViewModel> CheckedChanged { get; private set; }

        /// <summary>
        /// All three settings are fixed here, because their setters are private or only read by
        /// nodes created later.
        /// </summary>
        public ActivityTreeViewModel(bool allowMultiCheck, bool hideSubBranches, Action<ActivityTreeNodeViewModel> checkedChanged)
            : base()
        {
            AllowMultiCheck = allowMultiCheck;

            HideSubBranches = hideSubBranches;
            CheckedChanged = checkedChanged;
        }

        protected override EntityTreeNodeViewModel CreateEntityTreeNodeViewModel()
        {
            return new ActivityTreeNodeViewModel(this, HideSubBranches, CheckedChanged);
        }

        public void UncheckAll()
        {
            foreach (ActivityTreeNodeViewModel root in Roots)
            {
                root.UncheckAll();
            }
        }

        public void CollapseAll()
        {
            foreach (ActivityTreeNodeViewModel root in Roots)
            {
                root.CollapseAll();
            }
        }

        public void ExpandAllChecked()
        {
            foreach (ActivityTreeNodeViewModel root in Roots)
            {
                root.ExpandAllChecked();
            }
        }
    }
}
