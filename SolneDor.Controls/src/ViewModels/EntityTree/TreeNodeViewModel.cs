using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using GalaSoft.MvvmLight;

using SolneDor.Base;
using SolneDor.BusinessLogic;
using SolneDor.ImageResources;
using SolneDor.Controls.ViewModels.Activity;

namespace SolneDor.Controls.ViewModels.EntityTree
{
    /// <summary>
    /// Represents a node in the fitler tree view.
    /// </summary>
    public class TreeNodeViewModel : ObservableObject
    {
        #region Members

        #region Private Members

        // The private value of the property.
        private string _name;
        // The private value of the property.
        private string _toolTip;
        // The private value of the property.
        private ImageIdentifier _imageIdentifier;
        // The private value of the property.
        private bool _isCheckable;
        // The private value of the property.
        private bool? _isChecked = false;
        // The private value of the property.
        private bool _isEnabled = true;
        // The private value of the property.
        private bool _isError;
        // The private value of the property.
        private bool _isExpanded;
        // The private tooltip provider
        private IToolTipProvider _toolTipProvider;
        // The private is checkable function
        private IIsCheckableProvider _isCheckableFunc;
        // The private value of the property.
        private readonly FilterableEntityTreeViewModel _parentModel;
        #endregion

        #endregion

        #region Properties
        /// <summary>
        /// Gets the child nodes of this node. If this node has no child nodes, an empty list is returned.
        /// </summary>
        public List<TreeNodeViewModel> Children { get; private set; }

        /// <summary>
        /// Returns true if this node has child nodes
        /// </summary>
        public bool HasChildNodes
        {
            get { return Children?.Count > 0; }
        }

        // Returns the ID of the Entity.
        public Int64 EntityId { get { return Entity.ID; } }
        /// <summary>
        /// Gets the name of the entity.
        /// </summary>
        public string Name
        {
            get { return _name; }
            private set
            {
                Set(ref _name, value);
            }
        }

        public string ToolTip
        {
            get { return _toolTip;}
            private set
            {
                Set(ref _toolTip, value);
            }
        }

        /// <summary>
        /// Gets the ImageIdentifier
        /// </summary>
        public ImageIdentifier ImageIdentifier
        {
            get { return _imageIdentifier; }
            private set { Set(ref _imageIdentifier, value); }
        }

        /// <summary>
        /// Gets a value which indicates whether the node is checkable or not.
        /// </summary>
        public bool IsCheckable
        {
            get { return _isCheckable; }
            private set
            {
                Set(ref _isCheckable, value);
            }
        }


        /// <summary>
        /// Gets or sets the value which indicates whether the node is checked or not.
        /// </summary>
        public bool? IsChecked // NOTE: null value can be assigned by views to denote check mark if node has subnodes which are not checked
        {
            get { return _isChecked; }
            set
            {
                // Set returns false when the value is unchanged, so the parent model is told only
                // about real changes.
                if (Set(ref _isChecked, value))
                {
                    // Both false and the null state from views count as unchecked and remove the
                    // node from the checked set.
                    if (_isChecked.HasValue && (bool) _isChecked)
                        _parentModel.AddCheckedTreeNode(this);
                    else
                        _parentModel.RemoveCheckedTreeNode(this);
                }
            }
        }

        /// <summary>
        /// Gets a value which indicates whether the node is enabled or not.
        /// </summary>
        public bool IsEnabled
        {
            get { return _isEnabled; }
            private set { Set(ref _isEnabled, value); }
        }

        /// <summary>
        /// Gets a value which indicates whether the node is error or not.
        /// </summary>
        public bool IsError
        {
            get { return _isError; }
            private set { Set(ref _isError, value); }
        }

        /// <summary>
        /// Gets or sets the value which indicates whether the node is expanded or not.
        /// </summary>
        public bool IsExpanded
        {
            get { return _isExpanded; }
            set { Set(ref _isExpanded, value); }
        }

        /// <summary>
        /// Debug Helper - Returns Type with Casts eg. [4000: Swann DS-425 (402)]
        /// </summary>
        public String MyType { get { return $"{Entity.ID}: {Entity.Type} ({(long)Entity.Type})"; } }
        
        public String Type { get { return $"{Entity.Type}"; } }

        /// <summary>
        /// Gets the tooltip provider to enable/disable the ui-enabled tooltips
        /// </summary>
        public IToolTipProvider ToolTipProvider
        {
            get { return _toolTipProvider; }
            set
            {
                _toolTipProvider = value;
                UpdateToolTip();
            }
        }

        /// <summary>
        /// Gets the IsCheckable function
        /// </summary>
        public IIsCheckableProvider IsCheckableProvider
        {
            get { return _isCheckableFunc; }
            set
            {
                _isCheckableFunc = value;
                UpdateIsCheckable();
            }
        }

        /// <summary>
        /// Gets the associated <see cref="ILightweightEntity"/>.
        /// </summary>
        internal ILightweightEntity Entity { get; }

        /// <summary>
        /// Gets the parent node. If no parent node is available, null is returned.
        /// </summary>
        internal TreeNodeViewModel ParentNode { get; private set; }

        #endregion

        /// <summary>
        /// Initializes a new <see cref="TreeNodeViewModel"/>.
        /// </summary>
        /// <param name="parentModel">The <see cref="FilterableEntityTreeViewModel"/> the node belongs to.</param>
        /// <param name="entity">The associated <see cref="ILightweightEntity"/>.</param>
        /// <exception cref="ArgumentException"></exception>
        public TreeNodeViewModel(FilterableEntityTreeViewModel parentModel, ILightweightEntity entity)
        {
            if (parentModel == null)
                throw new ArgumentException("An object of type TreeNodeViewModel must be initialized with a valid " +
                                            "parent model.");

            _parentModel = parentModel;

            // A null entity is rejected here, so Entity is never null in the rest of the class.
            Entity = entity ??
                     throw new ArgumentException("An object of type TreeNodeViewModel must be initialized using a " +
                                                 "valid entity.");

            Name = Entity.LocalizedName;
            Children = new List<TreeNodeViewModel>();
            IsEnabled = entity.InheritedEnabled;
            // A negative inherited status marks the node as an error.
            IsError = entity.InheritedStatus < 0;
            UpdateImage();
            UpdateToolTip();
            UpdateIsCheckable();
            // This subscription stays until Dispose, so nodes that are not disposed stay
            // referenced by their entity.
            Entity.PropertyChanged += OnLightweightPropertyChanged;
        }

        private void OnLightweightPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Entity changes can arrive on other threads; the handler reposts itself to the UI
            // thread before touching bound properties.
            if (!DelegateUtils.CheckAccess())
            {
                DelegateUtils.Invoke(new PropertyChangedEventHandler(OnLightweightPropertyChanged), sender, e);
                return;
            }
            if (e.PropertyName.Equals(nameof(ILightweightEntity.Name)))
            {
                Name = Entity.LocalizedName;
            }
            else if (e.PropertyName.Equals(nameof(ILightweightEntity.InheritedEnabled)))
            {
                IsEnabled = Entity.InheritedEnabled;
                // The error tooltip depends on the enabled state, so it is rebuilt when that
                // changes.
                UpdateToolTip();
            }else if (e.PropertyName.Equals(nameof(ILightweightEntity.MediaID)))
            {
                UpdateImage();
            }else if (e.PropertyName.Equals(nameof(ILightweightEntity.InheritedStatus)))
            {
                IsError = Entity.InheritedStatus < 0;
                UpdateToolTip();
            }else if (e.PropertyName.Equals(nameof(ILightweightEntity.Type)))
            {
                // The device tooltip depends on the type, so a type change rebuilds it.
                UpdateToolTip();
            }
        }

        # region Methods

        #region Public Methods

        /// <summary>
        /// Stops listening to changes of the entity and disposes all child nodes.
        /// </summary>
        public virtual void Dispose()
        {
            // Unsubscribes this node and then the whole subtree, depth first.
            Entity.PropertyChanged -= OnLightweightPropertyChanged;
            foreach (TreeNodeViewModel child in Children)
                child.Dispose();
        }

        /// <summary>
        /// Add child node to children of current node parent relation is set automatically
        /// </summary>
        /// <param name="childNode">Child node to be added</param>
        public void AddChild(TreeNodeViewModel childNode)
        {
            Children.Add(childNode);
            // The parent link is set here, which the sorting and expand logic rely on.
            childNode.ParentNode = this;
        }

        internal void InsertChildren(int index, List<TreeNodeViewModel> childNodes)
        {
            Children.InsertRange(index, childNodes);
            childNodes.ForEach(childNode => childNode.ParentNode = this);
        }

        /// <summary>
        /// Process <see cref="action"/> recursively for each TreeNodeViewModel object
        /// </summary>
        /// <param name="action">Action to be processed</param>
        public void ExecuteRecursive(Action<TreeNodeViewModel> action)
        {
            action?.Invoke(this);
            // Visits this node before its children, so a parent is always handled first.
            Children.ForEach(child => child.ExecuteRecursive(action));
        }

        /// <summary>
        /// Sort children of the current node
        /// </summary>
        /// <param name="comparer">Comparer to use in order to compare the children</param>
        public void SortChildren(IComparer<ILightweightEntity> comparer)
        {
            // A null comparer falls back to the activity ordering.
            if (comparer == null)
                comparer = new ActivityChoiceComparer();
            if (Children.Count < 2)
                return;
            // The predicate looks at each child's own entity, so the children are split by type.
            List<TreeNodeViewModel> videoServers =
                    Children.FindAll(e => e.Entity.IsEqualOrSubtypeOf(EntityType.VIDEO_SERVER));
            List<TreeNodeViewModel> cameras =
                Children.FindAll(e => e.Entity.IsEqualOrSubtypeOf(EntityType.VIDEO_SOURCE));
            // When both lists are filled, video servers are placed before cameras, and any other
            // children follow them.
            if (videoServers.Count > 0 && cameras.Count > 0)
            {
                List<TreeNodeViewModel> childrenList = new List<TreeNodeViewModel>();
                if (videoServers.Count > 1)
                    videoServers.Sort((entry1, entry2) => comparer.Compare(entry1.Entity, entry2.Entity));
                childrenList.AddRange(videoServers);
                if (cameras.Count > 1)
                    cameras.Sort((entry1, entry2) => comparer.Compare(entry1.Entity, entry2.Entity));
                childrenList.AddRange(cameras);
                List<TreeNodeViewModel> others = Children.Except(videoServers).Except(cameras).ToList();
                others.Sort((entry1, entry2) => comparer.Compare(entry1.Entity, entry2.Entity));
                childrenList.AddRange(others);
                // Children is replaced by a new list, so references held to the old list no longer
                // see changes.
                Children = childrenList;
            }
            else
                Children.Sort((entry1, entry2) => comparer.Compare(entry1.Entity, entry2.Entity));
        }

        /// <summary>
        /// Sort children of the current node recursively
        /// </summary>
        /// <param name="comparer">Comparer to use in order to compare the children</param>
        public void SortChildrenRecursive(ActivityChoiceComparer comparer)
        {
            SortChildren(comparer);
            Children.ForEach(c => c.SortChildrenRecursive(comparer));
        }

        #endregion

        #region Private Methods

        private void UpdateImage()
        {
            long imageId;
            // Entity id 0 and the two listed types use fixed image ids; all others use their media
            // id.
            if (Entity.ID == 0)
                imageId = 1;
            else if (Entity.Type == EntityType.PathBranch) // DIC: folder_camera_16.png
                imageId = 1;
            else if (Entity.Type == EntityType.Path)
                imageId = 2;
            else
                imageId = Entity.MediaID;
            // Every image is requested at size 16.
            ImageIdentifier = new ImageIdentifier(Entity.InstallationID, imageId, 16);
        }

        private void UpdateToolTip()
        {
            // Without a provider the tooltip becomes null.
            ToolTip = ToolTipProvider?.GetToolTip(Entity);
        }

        private void UpdateIsCheckable()
        {
            // Without a provider a node is never checkable.
            IsCheckable = IsCheckableProvider?.IsCheckable(Entity) ?? false;
        }

        #endregion

        public virtual bool Equals(TreeNodeViewModel that)
        {
            // Two nodes match when installation and entity id match; the node instances themselves
            // are not compared.
            if (that != null)
                if (Entity.InstallationID.Equals(that.Entity.InstallationID))
                    return Entity.ID == that.Entity.ID;

            return false;
        }

        public override string ToString()
        {
            return $"{GetType().Name}, Name=\"{Name}\", Children={Children.Count}";
        }
        #endregion
    }
}
