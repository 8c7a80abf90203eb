/*
 * Folder node of the comparison tree, holding child nodes and a tri-state compare mark. Setting a
 * concrete mark pushes it down through the whole subtree via SetMarkInternally and then asks the
 * parent to recompute. Setting null makes the node derive its mark from its children and, if that
 * changed the stored value, passes the request up. Folders cannot stay selected.
 */
using System.Collections.Generic;

using SolneDor.Base;
using SolneDor.BusinessLogic;
using SolneDor.ImageResources;

namespace SolneDor.ClientUI.TreeHelper
{
    public class PathNodeViewModel : BaseNodeViewModel
    {
        public List<BaseNodeViewModel> Children { get; set; }

        private bool _isSelectedProperty;

        public override bool IsSelected
        {
            get
            {
                return _isSelectedProperty;
            }

            set
            {
                // Selection is never kept: true is turned into false and false is ignored, so the
                // field stays false.
                if (value)
                {
                    SetProperty(ref _isSelectedProperty, false);
                }
            }
        }

        private bool? _isMarkedToCompareProperty;

        public override bool? IsMarkedToCompare
        {
            get { return _isMarkedToCompareProperty; }
            set
            {
                // Null is the recompute request from a child. The parent is notified only when the
                // derived value differs from the stored one, which ends the upward walk early.
                if (value == null)
                {
                    bool? checkChildren = VerifyChildren();

                    if (SetProperty(ref _isMarkedToCompareProperty, checkChildren) && Parent != null)
                    {
                        Parent.IsMarkedToCompare = null;
                    }
                }
                else if (SetProperty(ref _isMarkedToCompareProperty, value))
                {
                    // Children are set internally, so they do not call back up into this node
                    // while it is being changed.
                    MarkChildren((bool)value);

                    if (Parent != null)
                    {
                        Parent.IsMarkedToCompare = null;
                    }
                }
            }
        }

        public PathNodeViewModel(long id, string name, EntityType nodeType, long parentId, ImageIdentifier image)
            : base(id, name, nodeType, parentId, image)
        {
            Children = new List<BaseNodeViewModel>();
            _isMarkedToCompareProperty = false;
        }

        private void MarkChildren(bool value)
        {
            foreach (var child in Children)
            {
                child.SetMarkInternally(value);
            }
        }

        /// <summary>
        /// Recurses through folder children, marking the entire subtree without notifying any
        /// parent.
        /// </summary>
        public override void SetMarkInternally(bool value)
        {
            SetProperty(ref _isMarkedToCompareProperty, value, "IsMarkedToCompare");

            MarkChildren(value);
        }

        /// <summary>
        /// Returns null if any child is partial or the children disagree, and otherwise their
        /// common value. For example, [true, false] gives null, [true, true] gives true, and no
        /// children gives false.
        /// </summary>
        private bool? VerifyChildren()
        {
            bool hasMarksChildren = false; // At least one children is marked to compare
            bool hasNonMarkedChildren = false; // There are children's that are not marked to compare

            foreach (var child in Children)
            {
                bool? currentNode = child.IsMarkedToCompare;

                if (!currentNode.HasValue) // Child is partially marked, so the parent is partially marked too
                {
                    return null;
                }

                if (currentNode == true) // Node is marked to compare
                {
                    hasMarksChildren = true;
                }
                else // Not mark to compare
                {
                    hasNonMarkedChildren = true;
                }
            }

            // Children have different marks
            if (hasNonMarkedChildren && hasMarksChildren)
            {
                return null;
            }

            return hasMarksChildren;
        }
    }
}
