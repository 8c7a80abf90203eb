/*
 * Abstract base for the nodes of the camera comparison tree. It holds the id, name and image fixed
 * at construction, the node type, the parent id and parent reference, and an expansion state.
 * Subclasses supply selection and the tri-state compare mark. SetMarkInternally is the route by
 * which a parent sets a child's mark during a downward cascade.
 */
using SolneDor.Base;
using SolneDor.Controls.ViewModels;
using SolneDor.ImageResources;

namespace SolneDor.ClientUI.TreeHelper
{
    public abstract class BaseNodeViewModel : BaseViewModel, INode
    {
        private readonly long _id;
        private readonly ImageIdentifier _image;
        private readonly string _name;

        #region ISelectable implementation

        public abstract bool? IsMarkedToCompare { get; set; }
        public abstract bool IsSelected { get; set; }
        public abstract void SetMarkInternally(bool value);

        #endregion ISelectable implementation

        #region INode implementation

        /// <summary>
        /// Backing store for IsExpanded, readable by subclasses that override IsExpanded with their
        /// own setter rules.
        /// </summary>
        protected bool? IsExpandedWithoutChecks { get; set; }

        public EntityType NodeType { get; protected set; }

        public long ParentId { get; set; }

        public string Name
        {
            get
            {
                return _name;
            }
        }

        public long Id
        {
            get
            {
                return _id;
            }
        }

        public ImageIdentifier Image
        {
            get
            {
                return _image;
            }
        }

        public BaseNodeViewModel Parent { get; set; }

        /// <summary>
        /// Null is a request to expand this node and reveal it: it stores true, not null, and then
        /// sets Parent.IsExpanded to true. Because the parent receives true rather than null, the
        /// base setter does not pass the request further up. For example, null on a folder expands
        /// that folder and its parent but not the grandparent. The change notification is raised on
        /// every set, even when the value is unchanged.
        /// </summary>
        public virtual bool? IsExpanded
        {
            get
            {
                return IsExpandedWithoutChecks;
            }

            set
            {
                if (value == null)
                {
                    IsExpandedWithoutChecks = true;

                    OnPropertyChanged("IsExpanded");

                    if (Parent != null)
                    {
                        Parent.IsExpanded = true;
                    }
                }
                else
                {
                    IsExpandedWithoutChecks = value;
                    OnPropertyChanged("IsExpanded");
                }
            }
        }

        #endregion INode implementation

        protected BaseNodeViewModel(long id, string name, EntityType nodeType, long parentId, ImageIdentifier image)
        {
            _id = id;
            _name = name;
            _image = image;

            NodeType = nodeType;
            ParentId = parentId;
        }
    }
}
