/*
 * Mirrors a LightweightEntity and its logical children as a tree of view-model nodes, keeping
 * visible children in Nodes and hidden ones in InvisibleNodes. SetModel hooks the entity's change
 * events and builds the children at once, or puts an EntityTreeNodeFakeViewModel placeholder in
 * their place until the node is first expanded. It then refreshes the shown state through
 * UpdateAll. Visibility follows one of two modes: TOP_DOWN, where a node needs a visible parent
 * and pushes changes to its children, or BOTTOM_UP, where any visible child makes a node visible
 * and changes travel up to the parents. Each change moves the node between its parent's two lists.
 * Handlers whose work is not thread-independent re-run themselves through DelegateUtils when
 * CheckAccess fails, and Dispose releases the subtree and unhooks every handler.
 */
using GalaSoft.MvvmLight;
using SolneDor.BusinessLogic;
using SolneDor.ImageResources;
using SolneDor.Base;
using SolneDor.Controls.ViewModels.TreeViews;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows;
using SolneDor.TextResources;

namespace SolneDor.Controls.ViewModels.TreeViews
{
    /// <summary>
    /// A DependencyObject, as the rights trees' nodes keep their rights in dependency properties; its own values
    /// notify through PropertyChanged as an ObservableObject's do.
    /// </summary>
    public class EntityTreeNodeViewModel : DependencyObject, INotifyPropertyChanged, IDisposable
    {
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Uses the caller's member name unless a name is passed; the property setters below rely
        /// on that default.
        /// </summary>
        protected virtual void RaisePropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// Stores the value and raises PropertyChanged only when EqualityComparer&lt;T&gt;.Default
        /// finds it different. The true/false result lets IsSelected, IsChecked, IsExpanded and
        /// IsVisible run their follow-up only on a real change, so assigning the same value twice
        /// triggers nothing.
        /// </summary>
        protected bool Set<T>(ref T field, T newValue, [CallerMemberName] string propertyName = null)
        {
            if (EqualityComparer<T>.Default.Equals(field, newValue))
            {
                return false;
            }
            field = newValue;
            RaisePropertyChanged(propertyName);
            return true;
        }

        /// <summary>
        /// Both lists start empty, so a fresh node counts as initialized in NodesInitialized, since
        /// zero nodes is not the single-placeholder state. This holds until ProcessChildModels
        /// decides otherwise.
        /// </summary>
        public EntityTreeNodeViewModel()
        {
            Nodes = new ObservableCollection<EntityTreeNodeViewModel>();
            InvisibleNodes = new List<EntityTreeNodeViewModel>();
        }

        /// <summary>
        /// Backing field for ToolTip; UpdateToolTip rewrites it on every UpdateAll.
        /// </summary>
        private string _toolTip = string.Empty;
        public string Text
        {
            get
            {
                return _text;
            }
            set
            {
                Set(ref _text, value);
            }
        }
        private string _text = string.Empty;

        private ImageIdentifier _imageIdentifier = ImageIdentifier.Empty;
        public ImageIdentifier ImageIdentifier
        {
            get
            {
                return _imageIdentifier;
            }
            set
            {
                Set(ref _imageIdentifier, value);
            }
        }

        /// <summary>
        /// Set's result guards the hook, so OnSelectedEntryChanged receives the new value once per
        /// actual change.
        /// </summary>
        public bool IsSelected
        {
            get
            {
                return _isSelected;
            }
            set
            {
                if (Set(ref _isSelected, value))
                {
                    OnSelectedEntryChanged(value);
                }
            }
        }

        /// <summary>
        /// OnCheckedChanged is an empty hook in this class and runs only when the value really
        /// changed.
        /// </summary>
        public bool IsChecked
        {
            get
            {
                return _isChecked;
            }
            set
            {
                if (Set(ref _isChecked, value))
                {
                    OnCheckedChanged();
                }
            }
        }

        public bool IsCheckable
        {
            get
            {
                return _isCheckable;
            }
            set
            {
                Set(ref _isCheckable, value);
            }
        }

        /// <summary>
        /// Expanding a node whose children are still a placeholder loads them in OnExpandedChanged,
        /// which may also set this back to false.
        /// </summary>
        public bool IsExpanded
        {
            get
            {
                return _isExpanded;
            }
            set
            {
                if (Set(ref _isExpanded, value))
                {
                    OnExpandedChanged();
                }
            }
        }

        /// <summary>
        /// Rewritten by UpdateAutomationId from the entity's type and name on every UpdateAll.
        /// </summary>
        private string _automationId = string.Empty;
        /// <summary>
        /// Gets or sets the automation identifier. Used for unit tests
        /// </summary>
        /// <value>
        /// The automation identifier.
        /// </value>
        public string AutomationId
        {
            get
            {
                return _automationId;
            }
            set
            {
                Set(ref _automationId, value);
            }
        }

        /// <summary>
        /// Empty here; IsSelected calls it only after its value really changed.
        /// </summary>
        protected virtual void OnSelectedEntryChanged(bool newValue) { }

        /// <summary>
        /// Gets or sets value whether this node and its sub-nodes should not be sorted.
        /// </summary>
        /// <value>
        /// <c>true</c> if suppress sort; otherwise, <c>false</c>.
        /// </value>
        protected bool SuppressSort { get; set; }

        /// <summary>
        /// Gets or sets the tool tip.
        /// </summary>
        /// <value>
        /// The tool tip.
        /// </value>
        public string ToolTip
        {
            get
            {
                return _toolTip;
            }
            set
            {
                Set(ref _toolTip, value);
            }
        }

        /// <summary>
        /// Lets OnExpandedChanged keep the node expanded even when it has no visible children.
        /// </summary>
        public bool ForceExpand { get; set; }

        /// <summary>
        /// Mirrors the entity's InheritedEnabled through UpdateEnabled; UpdateToolTip adds error
        /// text only while this is true.
        /// </summary>
        private bool _isEnabled = false;
        public bool IsEnabled
        {
            get
            {
                return _isEnabled;
            }
            set
            {
                Set(ref _isEnabled, value);
            }
        }

        /// <summary>
        /// Set by UpdateError from a negative InheritedStatus; read by UpdateToolTip.
        /// </summary>
        private bool _isError = false;
        public bool IsError
        {
            get
            {
                return _isError;
            }
            set
            {
                Set(ref _isError, value);
            }
        }

        /// <summary>
        /// Starts false, so the first UpdateVisible that finds the node visible counts as a change
        /// and moves it into its parent's Nodes.
        /// </summary>
        private bool _isVisible = false;
        
        public bool IsVisible
        {
            get
            {
                return _isVisible;
            }
            set
            {
                if (Set(ref _isVisible, value))
                {
                    RaisePropertyChanged(nameof(IsVisible));
                }
            }
        }

        /// <summary>
        /// Gets the nodes.
        /// </summary>
        /// <value>
        /// The nodes.
        /// </value>
        public ObservableCollection<EntityTreeNodeViewModel> Nodes { get; protected set; }
        /// <summary>
        /// Gets the invisible nodes.
        /// </summary>
        /// <value>
        /// The invisible nodes.
        /// </value>
        public List<EntityTreeNodeViewModel> InvisibleNodes { get; protected set; }
        /// <summary>
        /// Gets the parent.
        /// </summary>
        /// <value>
        /// The parent.
        /// </value>
        public EntityTreeNodeViewModel Parent { get; protected set; }

        #region Toolkit options

        /// <summary>
        /// Copied to each child node created in ProcessChildModel and OnLogicalChildAdded, so one
        /// mode governs the subtree below the node SetModel was first called on.
        /// </summary>
        public TreeLoadingLogic LoadingLogic { get; protected set; }

        /// <summary>
        /// Selects TOP_DOWN or BOTTOM_UP visibility; SetModel, UpdateVisible, CheckVisibility and
        /// the child-change handlers branch on it.
        /// </summary>
        public TreeVisibilityLogic VisibilityLogic { get; protected set; }

        #endregion

        #region Configuration entity

        /// <summary>
        /// Assigned by SetModel, which also hooks the entity's events; the setter is open to the
        /// whole assembly.
        /// </summary>
        public LightweightEntity EntityModel { get; protected internal set; }
        /// <summary>
        /// Falls back to Guid.Empty when no entity is set; together with ID it forms the identity
        /// that Equals compares.
        /// </summary>
        public Guid InstallationID
        {
            get
            {
                return EntityModel != null ? EntityModel.InstallationID : Guid.Empty;
            }
        }

        /// <summary>
        /// Falls back to -1 when no entity is set. An ID of 0 marks the root, which alone
        /// subscribes to authorization changes and gets a fixed image in UpdateImage.
        /// </summary>
        public long ID
        {
            get
            {
                return EntityModel != null ? EntityModel.ID : -1;
            }
        }

        /// <summary>
        /// Matches the exact type only, not subtypes, unlike the IsEqualOrSubtypeOf checks used
        /// elsewhere.
        /// </summary>
        public bool IsBranchGroup
        {
            get
            {
                LightweightEntity entity = EntityModel;

                if (entity == null)
                {
                    return false;
                }

                return entity.Type == EntityType.CASE_BranchGroup;
            }
        }

        #endregion

        #region Private Variables

        private bool _isSelected = false;
        private bool _isChecked = false;
        private bool _isCheckable = false;
        private bool _isExpanded = false;

        #endregion

        /// <summary>
        /// Disposes children depth-first in both lists before clearing them. It then detaches the
        /// seven entity handlers that SetModel and ProcessChildModels attach, so a disposed node no
        /// longer reacts to entity events. Removing the AuthorizationChanged handler also runs on
        /// non-root nodes, where removing a handler that was never added has no effect.
        /// </summary>
        public virtual void Dispose()
        {
            foreach (EntityTreeNodeViewModel childNode in Nodes)
            {
                childNode.Dispose();
            }
            Nodes.Clear();

            foreach (EntityTreeNodeViewModel childNode in InvisibleNodes)
            {
                childNode.Dispose();
            }
            InvisibleNodes.Clear();

            if (EntityModel != null)
            {
                EntityModel.PropertyChanged -= OnNotifyPropertyChanged;
                EntityModel.RightChanged -= OnNotifyRightChanged;
                EntityModel.LogicalChildrenIDs.CollectionChanged -= OnNotifyLogicalChildrenChanged;
                EntityModel.LogicalChildOrderChanged -= OnLogicalChildOrderChanged;
                EntityModel.LogicalTreeChanged -= OnLogicalTreeChanged;
                EntityModel.PhysicalChildrenIDs.CollectionChanged -= OnNotifyPhysicalChildrenChanged;
                EntityModel.PhysicalChildOrderChanged -= OnPhysicalChildOrderChanged;
            }

            InstallationManager.GetInstance().AuthorizationChanged -= OnAuthorizationChanged;
        }
        /// <summary>
        /// With a null parent the node becomes the root of its own tree.
        /// </summary>
        public void SetModel(LightweightEntity userEntity, TreeLoadingLogic loadingLogic, TreeVisibilityLogic visibilityLogic)
        {
            SetModel(userEntity, null, loadingLogic, visibilityLogic);
        }

        /// <summary>
        /// The form in which the configuration pages set up the root of their trigger and action trees: all
        /// loaded, bottom-up visibility, as <see cref="TreeViewModelHelper"/> sets up those trees.
        /// </summary>
        public void SetModel(LightweightEntity userEntity)
        {
            SetModel(userEntity, null, TreeLoadingLogic.All, TreeVisibilityLogic.BOTTOM_UP);
        }

        /// <summary>
        /// Sets the model.
        /// </summary>
        /// <param name="userEntity">The user entity.</param>
        /// <param name="parent">The parent.</param>
        /// <param name="loadingLogic">The loading logic.</param>
        /// <param name="visibilityLogic">The visibility logic.</param>
        protected virtual void SetModel(LightweightEntity userEntity, EntityTreeNodeViewModel parent, TreeLoadingLogic loadingLogic, TreeVisibilityLogic visibilityLogic)
        {
            LoadingLogic = loadingLogic;
            VisibilityLogic = visibilityLogic;
            Parent = parent;
            // Handlers are removed from the previous entity before the new one is hooked, so
            // calling SetModel again does not leave the node listening to two entities.
            // LogicalTreeChanged is not hooked here; ProcessChildModels attaches it only when the
            // children stay behind a placeholder.
            if (EntityModel != null)
            {
                EntityModel.PropertyChanged -= OnNotifyPropertyChanged;
                EntityModel.RightChanged -= OnNotifyRightChanged;
                EntityModel.LogicalChildrenIDs.CollectionChanged -= OnNotifyLogicalChildrenChanged;
                EntityModel.LogicalChildOrderChanged -= OnLogicalChildOrderChanged;
                EntityModel.LogicalTreeChanged -= OnLogicalTreeChanged;
                EntityModel.PhysicalChildrenIDs.CollectionChanged -= OnNotifyPhysicalChildrenChanged;
                EntityModel.PhysicalChildOrderChanged -= OnPhysicalChildOrderChanged;
            }
            EntityModel = userEntity;
            EntityModel.PropertyChanged += OnNotifyPropertyChanged;
            EntityModel.RightChanged += OnNotifyRightChanged;
            EntityModel.LogicalChildrenIDs.CollectionChanged += OnNotifyLogicalChildrenChanged;
            EntityModel.LogicalChildOrderChanged += OnLogicalChildOrderChanged;
            EntityModel.PhysicalChildrenIDs.CollectionChanged += OnNotifyPhysicalChildrenChanged;
            EntityModel.PhysicalChildOrderChanged += OnPhysicalChildOrderChanged;

            // Children are rebuilt from scratch for the new entity.
            ClearNodes();
            ClearInvisibleNodes();

            // update all nodes in root first.
            // For this call of ProcessChildModels, forceLoad must be set to false. There is logic preventing certain subnodes (like branch groups) from beeing loaded.
            if (VisibilityLogic == TreeVisibilityLogic.TOP_DOWN)
            {
                // TOP_DOWN computes this node's visibility before its children exist, because each
                // child's UpdateVisibleTopDown reads Parent.IsVisible while its own SetModel runs.
                UpdateAll();
            }
            ProcessChildModels(false);

            if (VisibilityLogic == TreeVisibilityLogic.BOTTOM_UP)
            {
                // BOTTOM_UP waits until the children are built, because a loaded node is visible
                // when Nodes holds any visible child. On a placeholder node CheckVisibility
                // instead searches the entity's descendants.
                UpdateAll();
            }

            // only listen to authorization changes at root
            if (ID == 0)
            {
                // Removing before adding keeps exactly one subscription when SetModel runs again
                // on the root.
                InstallationManager.GetInstance().AuthorizationChanged -= OnAuthorizationChanged;
                InstallationManager.GetInstance().AuthorizationChanged += OnAuthorizationChanged;
            }
        }

        /// <summary>
        /// Clears the nodes.
        /// </summary>
        protected virtual void ClearNodes()
        {
            // A new collection is made only when the property is null; otherwise the same instance
            // is cleared, so anything holding it sees the change.
            if (Nodes != null)
            {
                Nodes.Clear();
            }
            else
            {
                Nodes = new ObservableCollection<EntityTreeNodeViewModel>();
            }
        }
        /// <summary>
        /// Clears the invisible nodes.
        /// </summary>
        protected virtual void ClearInvisibleNodes()
        {
            if (InvisibleNodes != null)
            {
                InvisibleNodes.Clear();
            }
            else
            {
                InvisibleNodes = new List<EntityTreeNodeViewModel>();
            }
        }

        /// <summary>
        /// Determines whether [is node initialized].
        /// </summary>
        /// <returns>
        ///   <c>true</c> if [is node initialized]; otherwise, <c>false</c>.
        /// </returns>
        public bool NodesInitialized()
        {
            // False only in the placeholder state: no invisible children and Nodes holding exactly
            // one EntityTreeNodeFakeViewModel. Example: Nodes = [fake] with InvisibleNodes = []
            // gives false. An empty Nodes, or one real child, gives true.
            return InvisibleNodes.Count > 0 || Nodes.Count != 1 || !(Nodes[0] is EntityTreeNodeFakeViewModel);
        }
        /// <summary>
        /// Nodes the initialize.
        /// </summary>
        public void NodesInitialize()
        {
            // Loads the real children once by clearing the placeholder and running
            // ProcessChildModels with forceLoad true. That skips the lazy rule for this node only;
            // each new child's own SetModel uses forceLoad false, so lazy descendants may again
            // get placeholders.
            if (!NodesInitialized())
            {
                ClearNodes();
                ClearInvisibleNodes();

                ProcessChildModels(true);
            }
        }

        /// <summary>
        /// Processes the child models.
        /// </summary>
        protected void ProcessChildModels(bool forceLoad)
        {
            // Lazy loading applies under Branch loading to entities of exact type User or
            // CASE_BranchGroup, and under Path loading to Device entities or their subtypes.
            // forceLoad overrides all three.
            bool isBranch = LoadingLogic == TreeLoadingLogic.Branch && EntityModel.Type == EntityType.AUTHENTICATION_User;
            bool isBranchGroup = LoadingLogic == TreeLoadingLogic.Branch && EntityModel.Type == EntityType.CASE_BranchGroup;
            bool isPath = LoadingLogic == TreeLoadingLogic.Path && EntityModel.IsEqualOrSubtypeOf(EntityType.COMMON_Device);
            if ((isBranch || isPath || isBranchGroup) && !forceLoad)
            {
                // A placeholder node starts collapsed. The fake child is built with this node and
                // both of its modes; a lone fake child in Nodes is the state NodesInitialized
                // reports as not loaded.
                IsExpanded = false;
                new EntityTreeNodeFakeViewModel(this, LoadingLogic, VisibilityLogic);
                // While the children are unloaded, changes deeper in the entity tree can alter the
                // BOTTOM_UP result of CheckVisibilityRecursive, so the node listens for them.
                EntityModel.LogicalTreeChanged += OnLogicalTreeChanged;
            }
            else
            {
                // Once the children are loaded the listener is dropped, because the visible
                // children now decide BOTTOM_UP visibility.
                EntityModel.LogicalTreeChanged -= OnLogicalTreeChanged;
                ProcessChildModels();
            }
        }
        /// <summary>
        /// Processes the child models.
        /// </summary>
        protected virtual void ProcessChildModels()
        {
            // Each logical child becomes a node in the order GetLogicalChildren returns; sorting
            // happens elsewhere.
            foreach (LightweightEntity childModel in EntityModel.GetLogicalChildren())
            {
                ProcessChildModel(childModel, this);
            }
        }
        /// <summary>
        /// Processes the child model.
        /// </summary>
        /// <param name="childModel">The child model.</param>
        /// <param name="parent">The parent.</param>
        protected virtual void ProcessChildModel(LightweightEntity childModel, EntityTreeNodeViewModel parent)
        {
            // The child inherits SuppressSort and both modes from the parent, and its SetModel
            // runs before AddNode, so its visibility is already known when AddNode picks a list.
            // The child's own UpdateVisible may already have placed it through MakeChildVisible,
            // which is why AddNode skips nodes that are already present.
            EntityTreeNodeViewModel entryModel = CreateNewTreeNodeViewModel();

            entryModel.SuppressSort = parent.SuppressSort;
            entryModel.SetModel(childModel, parent, parent.LoadingLogic, parent.VisibilityLogic);

            parent.AddNode(entryModel);
        }

        private void OnLogicalTreeChanged()
        {
            // When CheckAccess fails, the handler re-posts itself with BeginInvoke and returns.
            // Only BOTTOM_UP nodes react, by re-running the visibility check that may search the
            // unloaded subtree.
            if (!DelegateUtils.CheckAccess())
            {
                DelegateUtils.BeginInvoke(OnLogicalTreeChanged);
                return;
            }

            if (VisibilityLogic == TreeVisibilityLogic.BOTTOM_UP)
            {
                UpdateVisible();
            }
        }

        /// <summary>
        /// Creates the new tree node view model.
        /// </summary>
        /// <returns></returns>
        protected virtual EntityTreeNodeViewModel CreateNewTreeNodeViewModel()
        {
            // Overriding this changes the type of every child node that ProcessChildModel and
            // OnLogicalChildAdded create.
            return new EntityTreeNodeViewModel();
        }

        /// <summary>
        /// Adds the node.
        /// </summary>
        /// <param name="node">The node.</param>
        protected virtual void AddNode(EntityTreeNodeViewModel node)
        {
            // A node still showing its placeholder takes no real children; they arrive later
            // through NodesInitialize.
            if (!NodesInitialized())
            {
                return;
            }

            node.SuppressSort = this.SuppressSort;

            // Contains compares references, because Equals(EntityTreeNodeViewModel) is an overload
            // and does not override object.Equals. The Exists check uses that overload, so it also
            // rejects a different node for the same installation and ID.
            if (node.IsVisible)
            {
                if (!Nodes.Contains(node) && !Nodes.ToList().Exists(e => e.Equals(node)))
                {
                    Nodes.Add(node);
                }
            }
            else
            {
                if (!InvisibleNodes.Contains(node) && !InvisibleNodes.Exists(e => e.Equals(node)))
                {
                    InvisibleNodes.Add(node);
                }
            }
        }

        /// <summary>
        /// Sets all nodes to disconnected.
        /// </summary>
        public void SetDisconnected()
        {
            // Children are dropped without a placeholder, so NodesInitialized stays true and
            // expanding does not reload them. The text becomes the entity's Name plus the
            // connection-lost resource text.
            ClearNodes();
            ClearInvisibleNodes();
            Text = EntityModel.Name + " (" + Resource1.TreeViewConnectionLost + ")";
        }

        /// <summary>
        /// Suspend the sorting.
        /// </summary>
        public void SuspendSort()
        {
            // Sets the flag on this node and on every descendant in both lists. Children created
            // later copy it from their parent in ProcessChildModel and AddNode.
            SuppressSort = true;
            foreach (EntityTreeNodeViewModel node in Nodes)
            {
                node.SuspendSort();
            }

            foreach (EntityTreeNodeViewModel node in InvisibleNodes)
            {
                node.SuspendSort();
            }
        }
        /// <summary>
        /// Resumes the sorting.
        /// </summary>
        public void ResumeSort()
        {
            // Clears the flag down the whole subtree without re-sorting anything, so callers
            // follow with SortNodesRecursive, as OnExpandedChanged does.
            SuppressSort = false;
            foreach (EntityTreeNodeViewModel node in Nodes)
            {
                node.ResumeSort();
            }

            foreach (EntityTreeNodeViewModel node in InvisibleNodes)
            {
                node.ResumeSort();
            }
        }

        /// <summary>
        /// Sorts the nodes recursive.
        /// </summary>
        public virtual void SortNodesRecursive()
        {
            // Recurses only into visible children; a hidden child is sorted into place by
            // AddChildToNodes when it becomes visible.
            SortNodes();
            foreach (EntityTreeNodeViewModel node in Nodes)
            {
                node.SortNodesRecursive();
            }
        }

        /// <summary>
        /// Sorts the nodes.
        /// </summary>
        protected virtual void SortNodes()
        {
            // Returns before any thread switch for placeholder nodes, for zero or one visible
            // node, and while sorting is suppressed.
            if (!NodesInitialized() || Nodes.Count < 2 || SuppressSort)
            {
                return;
            }

            // When CheckAccess fails, the sort re-runs through DelegateUtils.Invoke.
            if (!DelegateUtils.CheckAccess())
            {
                DelegateUtils.Invoke(SortNodes);
                return;
            }

            // The grouped order applies only when some visible child has a CASE_Group logical
            // parent and some child has a CASE_OR logical parent. Otherwise all visible children
            // are sorted together below.
            if (Nodes.Exists(e => e.EntityModel != null && e.EntityModel.GetLogicalParent() != null && e.EntityModel.GetLogicalParent().IsEqualOrSubtypeOf(Base.EntityType.CASE_Group)))
            {
                if (Nodes.Exists(e => e.EntityModel != null && e.EntityModel.GetLogicalParent() != null && e.EntityModel.GetLogicalParent().IsEqualOrSubtypeOf(Base.EntityType.CASE_OR)))
                {
                    // Example: children C, B and A whose logical parents are neither, OR and
                    // Group, in that order, end up as [A, B, C]. The Group block comes first, then
                    // the OR block, each sorted by EntityComparer, then the rest.
                    List<EntityTreeNodeViewModel> sortedList = new List<EntityTreeNodeViewModel>();

                    // first sort groups inside groups
                    List<EntityTreeNodeViewModel> nodesInGroup = new List<EntityTreeNodeViewModel>(Nodes.FindAll(e => e.EntityModel != null && e.EntityModel.GetLogicalParent() != null && e.EntityModel.GetLogicalParent().IsEqualOrSubtypeOf(Base.EntityType.CASE_Group)));
                    // Each comparison passes both entities and this node's ID to
                    // EntityComparer.Compare.
                    nodesInGroup.Sort(delegate (EntityTreeNodeViewModel entry1, EntityTreeNodeViewModel entry2)
                    {
                        return EntityComparer.Compare(entry1.EntityModel, entry2.EntityModel, ID);
                    });
                    sortedList.AddRange(nodesInGroup);

                    // then sort OR-groups inside groups
                    List<EntityTreeNodeViewModel> nodesInORGroup = new List<EntityTreeNodeViewModel>(Nodes.FindAll(e => e.EntityModel != null && e.EntityModel.GetLogicalParent() != null && e.EntityModel.GetLogicalParent().IsEqualOrSubtypeOf(Base.EntityType.CASE_OR)));
                    nodesInORGroup.Sort(delegate (EntityTreeNodeViewModel entry1, EntityTreeNodeViewModel entry2)
                    {
                        return EntityComparer.Compare(entry1.EntityModel, entry2.EntityModel, ID);
                    });
                    sortedList.AddRange(nodesInORGroup);

                    // Children whose logical parent is neither a Group nor an OR are not in either
                    // block, so they are kept after both blocks in their current order.
                    sortedList.AddRange(Nodes.Where(e => !sortedList.Contains(e)).ToList());
                    Nodes.ClearAndAddRange(sortedList);
                    return;
                }
            }
            // Default path: all visible children are sorted with the same comparer. List.Sort is
            // not stable, so children that compare equal may swap places between sorts.
            List<EntityTreeNodeViewModel> sortedNodes = new List<EntityTreeNodeViewModel>(Nodes);
            sortedNodes.Sort(delegate (EntityTreeNodeViewModel entry1, EntityTreeNodeViewModel entry2)
            {
                return EntityComparer.Compare(entry1.EntityModel, entry2.EntityModel, ID);
            });
            Nodes.ClearAndAddRange(sortedNodes);
        }
        protected void OnNotifyPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // When CheckAccess fails, the handler re-invokes itself with the same sender and
            // arguments.
            if (!DelegateUtils.CheckAccess())
            {
                DelegateUtils.Invoke(new Action<object, PropertyChangedEventArgs>(OnNotifyPropertyChanged), sender, e);
                return;
            }

            // InheritedStatus refreshes error, visibility and tooltip, in that order because
            // UpdateToolTip reads IsError. InheritedEnabled refreshes enabled state and
            // visibility, and any other property name refreshes everything.
            if (e.PropertyName.Equals("InheritedStatus"))
            {
                UpdateError();
                UpdateVisible();
                UpdateToolTip();
            }
            else if (e.PropertyName.Equals("InheritedEnabled"))
            {
                UpdateEnabled();
                UpdateVisible();
            }
            else
            {
                UpdateAll();
            }
        }

        private void OnAuthorizationChanged(Guid installationID)
        {
            if (!DelegateUtils.CheckAccess())
            {
                DelegateUtils.Invoke(new Action<Guid>(OnAuthorizationChanged), installationID);
                return;
            }

            // Only the root subscribes (see SetModel), so this runs once per tree; events for
            // other installations are ignored.
            if (InstallationID.Equals(installationID))
            {
                // The matches are hidden nodes whose entity is a User or BranchGroup, or a subtype
                // of either. They are copied to an array first, because UpdateVisible can move
                // nodes between Nodes and InvisibleNodes while the loop runs.
                EntityTreeNodeViewModel[] invisibleBranchGroups = this.FindAllInvisibleNodes(n => n.EntityModel != null && (n.EntityModel.IsEqualOrSubtypeOf(EntityType.AUTHENTICATION_User) || n.EntityModel.IsEqualOrSubtypeOf(EntityType.CASE_BranchGroup)), false).ToArray();

                foreach (EntityTreeNodeViewModel invisibleBranchGroup in invisibleBranchGroups)
                {
                    invisibleBranchGroup.UpdateVisible();
                }
            }
        }

        protected void OnNotifyRightChanged(Guid installationID, long id)
        {
            // Both arguments are ignored: any right change on the entity refreshes this node's
            // whole display, and UpdateAll handles the thread switch itself.
            UpdateAll();
        }

        protected void OnNotifyLogicalChildrenChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // Changes are ignored while the placeholder stands, because the children are read from
            // the entity when the node is first expanded.
            if (!NodesInitialized())
            {
                return;
            }

            if (!DelegateUtils.CheckAccess())
            {
                DelegateUtils.Invoke(new Action<object, NotifyCollectionChangedEventArgs>(OnNotifyLogicalChildrenChanged), sender, e);
                return;
            }

            // Only Add and Remove are handled; other actions such as Reset or Replace change no
            // nodes here. Each item is unboxed as a long child ID.
            if (e.Action == NotifyCollectionChangedAction.Add)
            {
                foreach (long childID in e.NewItems)
                {
                    OnLogicalChildAdded(childID);
                }
                SortNodes();
            }
            if (e.Action == NotifyCollectionChangedAction.Remove)
            {
                foreach (long childID in e.OldItems)
                {
                    // Before the direct child is removed, any User node with the removed ID that
                    // FindNode or FindInvisibleNode reaches from here is also taken out.
                    EnsureBranchDeletion(childID);
                    OnLogicalChildRemoved(childID);
                }
                // A node left without visible children collapses; BOTTOM_UP then re-checks whether
                // this node itself stays visible.
                IsExpanded = IsExpanded && Nodes.Count > 0;

                if (VisibilityLogic == TreeVisibilityLogic.BOTTOM_UP)
                {
                    UpdateVisible();
                }
            }
        }
        protected virtual void OnLogicalChildAdded(long id)
        {
            List<EntityTreeNodeViewModel> allNodes = new List<EntityTreeNodeViewModel>();
            allNodes.AddRange(Nodes.ToList());
            allNodes.AddRange(InvisibleNodes);

            // Looks in both lists by installation and ID. A child that is already present is only
            // refreshed, so a repeated Add does not create a second node.
            EntityTreeNodeViewModel found = allNodes.Find(e => e.InstallationID.Equals(InstallationID) && e.ID == id);

            if (found != null)
            {
                found.UpdateAll();
            }
            else
            {
                // A child that is no longer among the entity's logical children, for example one
                // already moved on, gets no node.
                LightweightEntity model = EntityModel.GetLogicalChildren().Find(entity => entity.ID == id);
                if (model == null)
                    return;
                EntityTreeNodeViewModel entryModel = CreateNewTreeNodeViewModel();
                // The new node goes into InvisibleNodes before SetModel runs. If SetModel finds it
                // visible, MakeChildVisible moves it from there into Nodes and re-sorts.
                InvisibleNodes.Add(entryModel);

                entryModel.SetModel(model, this, LoadingLogic, VisibilityLogic);
            }
        }
        protected virtual void OnLogicalChildRemoved(long id)
        {
            // Both lists are searched because a node can sit in either. Removal from both and
            // Dispose detach the child and its subtree from entity events.
            EntityTreeNodeViewModel found = Nodes.Find(node => node.ID == id);
            if (found != null)
            {
                Nodes.Remove(found);
                InvisibleNodes.Remove(found);
                found.Dispose();
            }

            found = InvisibleNodes.Find(node => node.ID == id);
            if (found != null)
            {
                Nodes.Remove(found);
                InvisibleNodes.Remove(found);
                found.Dispose();
            }
        }
        private void EnsureBranchDeletion(long id)
        {
            // Unlike OnLogicalChildRemoved, the lookup goes through FindNode and FindInvisibleNode
            // rather than this node's own lists. Only a node whose entity is a User or subtype is
            // taken out, from its own Parent's lists, and disposed.
            EntityTreeNodeViewModel found = this.FindNode(n => n.ID == id, false);
            if (found != null && found.EntityModel != null && found.EntityModel.IsEqualOrSubtypeOf(EntityType.AUTHENTICATION_User))
            {
                found.Parent.Nodes.Remove(found);
                found.Parent.InvisibleNodes.Remove(found);
                found.Dispose();
            }

            found = this.FindInvisibleNode(n => n.ID == id, false);
            if (found != null && found.EntityModel != null && found.EntityModel.IsEqualOrSubtypeOf(EntityType.AUTHENTICATION_User))
            {
                found.Parent.Nodes.Remove(found);
                found.Parent.InvisibleNodes.Remove(found);
                found.Dispose();
            }
        }

        protected void OnLogicalChildOrderChanged(LightweightEntity sender)
        {
            // Any reordering of the entity's logical children re-sorts the visible nodes;
            // SortNodes itself handles placeholders, suppression and threads.
            SortNodes();
        }

        protected void OnNotifyPhysicalChildrenChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // Gated and dispatched the same way as the logical handler. The per-child work goes to
            // OnPhysicalChildAdded and OnPhysicalChildRemoved, so in this class only the sort, the
            // collapse and the BOTTOM_UP check take effect.
            if (!NodesInitialized())
            {
                return;
            }

            if (!DelegateUtils.CheckAccess())
            {
                DelegateUtils.Invoke(new Action<object, NotifyCollectionChangedEventArgs>(OnNotifyPhysicalChildrenChanged), sender, e);
                return;
            }

            if (e.Action == NotifyCollectionChangedAction.Add)
            {
                foreach (long childID in e.NewItems)
                {
                    OnPhysicalChildAdded(childID);
                }
                SortNodes();
            }
            if (e.Action == NotifyCollectionChangedAction.Remove)
            {
                foreach (long childID in e.OldItems)
                {
                    OnPhysicalChildRemoved(childID);
                }
                IsExpanded = IsExpanded && Nodes.Count > 0;

                if (VisibilityLogic == TreeVisibilityLogic.BOTTOM_UP)
                {
                    UpdateVisible();
                }
            }
        }
        /// <summary>
        /// Empty here; each physical child ID from an Add or Remove event is passed to these hooks
        /// one at a time.
        /// </summary>
        protected virtual void OnPhysicalChildAdded(long id) { }
        protected virtual void OnPhysicalChildRemoved(long id) { }

        protected void OnPhysicalChildOrderChanged(LightweightEntity sender)
        {
            SortNodes();
        }
        /// <summary>
        /// Updates all displayed properties of the entry.
        /// </summary>
        protected virtual void UpdateAll()
        {
            if (!DelegateUtils.CheckAccess())
            {
                // When CheckAccess fails, the update is queued through BeginInvoke and this call
                // returns.
                DelegateUtils.BeginInvoke(UpdateAll);
                return;
            }

            if (EntityModel == null)
            {
                return;
            }

            // UpdateToolTip runs after UpdateEnabled and UpdateError because it reads IsEnabled
            // and IsError. OnUpdateAll runs before the tooltip is built.
            UpdateName();
            UpdateImage();
            UpdateEnabled();
            UpdateError();
            UpdateVisible();
            UpdateCheckable();
            OnUpdateAll();
            UpdateToolTip();
            UpdateAutomationId();
        }
        protected virtual void OnUpdateAll() { }

        protected virtual void UpdateName()
        {
            // Shows LocalizedName, while UpdateAutomationId and SetDisconnected use Name.
            Text = EntityModel.LocalizedName;
        }

        protected virtual void UpdateToolTip()
        {
            string toolTip = GetDefaultTooltip();

            // Error text is added only for a node that is both enabled and in error. Example: an
            // empty default tooltip gives just the error text; a default of "Door" gives "Door: "
            // followed by the error text.
            if (IsError && IsEnabled)
            {
                if (string.IsNullOrWhiteSpace(toolTip))
                {
                    toolTip = GetErrorToolTip();
                }
                else
                {
                    toolTip = toolTip + ": " + GetErrorToolTip();
                }
            }

            ToolTip = toolTip;
        }

        /// <summary>
        /// Empty here, so in this class the tooltip is either the error text or nothing.
        /// </summary>
        protected virtual string GetDefaultTooltip()
        {
            return string.Empty;
        }

        protected virtual string GetErrorToolTip()
        {
            String status = String.Empty;

            if (EntityModel != null)
            {
                // Text is produced only when IsStatusError accepts the inherited status; otherwise
                // the empty string is returned.
                if (EntityModel.InheritedStatus.IsStatusError())
                {
                    status = new Error(EntityModel.InheritedStatus).ToString();
                }
            }

            return status;
        }

        private void UpdateImage()
        {
            long mediaID;

            // Fixed media IDs replace the entity's own MediaID for the root and for entities whose
            // type is exactly User, Device or Folder; subtypes of these keep their own MediaID.
            // The last argument, 16, is the same for every node.
            if (ID == 0)//root branch
            {
                mediaID = 1;
            }
            else if (EntityModel.Type == EntityType.AUTHENTICATION_User)
            {
                mediaID = 1;
            }
            else if (EntityModel.Type == EntityType.COMMON_Device)
            {
                mediaID = 2;
            }
            else if(EntityModel.Type == EntityType.SMILE_Folder)
            {
                mediaID = 14000;
            }
            else
            {
                mediaID = EntityModel.MediaID;
            }
            
            ImageIdentifier = new ImageIdentifier(InstallationID, mediaID, 16);
        }

        private void UpdateAutomationId()
        {
            // Example: an entity of type COMMON_Device named "Door" gets "COMMON_Device_Door".
            AutomationId = EntityModel.Type.ToString() + "_" + EntityModel.Name;
        }

        private void UpdateEnabled()
        {
            bool newValue = EntityModel.InheritedEnabled;

            if (IsEnabled != newValue)
            {
                IsEnabled = newValue;
            }
        }

        private void UpdateError()
        {
            // A negative InheritedStatus marks the node as in error; zero and positive values do
            // not.
            bool newValue = EntityModel.InheritedStatus < 0;

            if (IsError != newValue)
            {
                IsError = newValue;
            }
        }

        /// <summary>
        /// Updates the visible.
        /// </summary>
        private void UpdateVisible()
        {

            // Exactly one branch runs for each of the two modes; any other mode leaves IsVisible
            // unchanged.
            if (VisibilityLogic == TreeVisibilityLogic.TOP_DOWN)
            {
                UpdateVisibleTopDown();
            }
            if (VisibilityLogic == TreeVisibilityLogic.BOTTOM_UP)
            {
                UpdateVisibleBottomUp();
            }
        }

        private void UpdateVisibleTopDown()
        {
            bool newValue;

            // only we and our parent are visible we are visible.
            if (Parent != null)
            {
                // Example: a child whose own check passes stays invisible under an invisible
                // parent. When the parent turns visible, the loop below re-evaluates the child and
                // moves it into the parent's Nodes.
                newValue = Parent.IsVisible && CheckVisibility();
            }
            else
            {
                newValue = CheckVisibility();
            }

            // Update entri status (result is available for all nodes).
            if (IsVisible != newValue)
            {
                IsVisible = newValue;

                // The parent moves this node between its two lists; the root has no parent, so
                // only its IsVisible changes.
                if (Parent != null)
                {
                    if (IsVisible)
                    {
                        Parent.MakeChildVisible(this);
                    }
                    else
                    {
                        Parent.MakeChildInvisible(this);
                    }
                }

                // Children are revisited only when this node's value changed and its children are
                // loaded. Children loaded later compute their own value in their SetModel.
                if (NodesInitialized())
                {
                    // Must be new list, because in UpdateVisible the list can be changed while iterating.
                    List<EntityTreeNodeViewModel> childNodes = new List<EntityTreeNodeViewModel>();
                    childNodes.AddRange(Nodes);
                    childNodes.AddRange(InvisibleNodes);

                    foreach (EntityTreeNodeViewModel childNode in childNodes)
                    {
                        childNode.UpdateVisible();
                    }
                }
            }
        }

        private void UpdateVisibleBottomUp()
        {
            // A loaded node is visible if it has any visible child or passes its own check; an
            // unloaded node relies on CheckVisibility, which then searches the entity's
            // descendants. Example: a leaf turning visible moves into its parent's Nodes, the
            // parent now has a Nodes.Count of 1 and turns visible too, and so on up to the root.
            bool newValue = NodesInitialized() ? Nodes.Count > 0 || CheckVisibility() : CheckVisibility();

            // Update entri status (result is available for all nodes).
            if (IsVisible != newValue)
            {
                IsVisible = newValue;

                if (Parent != null)
                {
                    if (IsVisible)
                    {
                        Parent.MakeChildVisible(this);
                    }
                    else
                    {
                        Parent.MakeChildInvisible(this);
                    }

                    // Runs after the move, so the parent re-evaluates against its updated Nodes.
                    Parent.UpdateVisible();
                }
            }
        }

        /// <summary>
        /// Makes the child visible.
        /// </summary>
        /// <param name="child">The child.</param>
        private void MakeChildVisible(EntityTreeNodeViewModel child)
        {
            // Removing from InvisibleNodes first keeps a child out of both lists at once. It is
            // added to Nodes only if neither the same instance nor a node with the same
            // installation and ID is already there.
            InvisibleNodes.Remove(child);

            if (!Nodes.Contains(child) && !Nodes.ToList().Exists(e => e.Equals(child)))
            {
                child.SuppressSort = this.SuppressSort;
                // AddChildToNodes also re-sorts, so a node that becomes visible lands in sorted
                // position.
                AddChildToNodes(child);
            }

            // we can be invisble now.
            UpdateVisible();
        }

        /// <summary>
        /// Makes the child invisible.
        /// </summary>
        /// <param name="child">The child.</param>
        private void MakeChildInvisible(EntityTreeNodeViewModel child)
        {
            // Mirrors MakeChildVisible: the child leaves Nodes and enters InvisibleNodes unless it
            // is already there. Then this node re-checks itself, and under BOTTOM_UP it may hide
            // once its last visible child is gone.
            RemoveChildFromNodes(child);

            if (!InvisibleNodes.Contains(child) && !InvisibleNodes.Exists(e => e.Equals(child)))
            {
                child.SuppressSort = this.SuppressSort;
                InvisibleNodes.Add(child);
            }

            // we can be visble now.
            UpdateVisible();
        }

        /// <summary>
        /// Removes the child from nodes.
        /// </summary>
        /// <param name="child">The child.</param>
        private void RemoveChildFromNodes(EntityTreeNodeViewModel child)
        {
            // Nodes changes only when CheckAccess succeeds; otherwise the call re-runs through
            // Invoke.
            if (!DelegateUtils.CheckAccess())
            {
                DelegateUtils.Invoke(new Action<EntityTreeNodeViewModel>(RemoveChildFromNodes), child);
                return;
            }

            Nodes.Remove(child);
        }
        /// <summary>
        /// Adds the child to nodes.
        /// </summary>
        /// <param name="child">The child.</param>
        private void AddChildToNodes(EntityTreeNodeViewModel child)
        {
            if (!DelegateUtils.CheckAccess())
            {
                DelegateUtils.Invoke(new Action<EntityTreeNodeViewModel>(AddChildToNodes), child);
                return;
            }

            Nodes.Add(child);
            // SortNodes returns early while sorting is suppressed, so additions made during
            // SuspendSort keep their insertion order until SortNodesRecursive runs.
            SortNodes();
        }

        /// <summary>
        /// Updates the checkable.
        /// </summary>
        protected virtual void UpdateCheckable()
        {
            // No node is checkable in this class; derived nodes override this to allow it.
            IsCheckable = false;
        }

        /// <summary>
        /// Called when [branch group ID changed].
        /// </summary>
        protected virtual void OnBranchGroupIDChanged() { }

        /// <summary>
        /// Called when [checked changed].
        /// </summary>
        protected virtual void OnCheckedChanged() { }

        /// <summary>
        /// Checks the visibility.
        /// </summary>
        /// <returns></returns>
        private bool CheckVisibility()
        {
            // A single check suffices for TOP_DOWN, and for a loaded node, whose visible children
            // already count in UpdateVisibleBottomUp. Only an unloaded BOTTOM_UP node looks
            // through its entity's descendants.
            if (VisibilityLogic == TreeVisibilityLogic.TOP_DOWN || NodesInitialized())
            {
                return this.CheckVisibility(this, EntityModel);
            }
            else
            {
                return this.CheckVisibilityRecursive(this, EntityModel);
            }
        }

        private bool CheckVisibilityRecursive(EntityTreeNodeViewModel requester, LightweightEntity entity)
        {
            // Depth-first search that stops at the first entity that passes, with requester
            // staying the node that asked. With the base CheckVisibility returning true, the
            // search ends at the first call.
            if (this.CheckVisibility(requester, entity))
            {
                return true;
            }

            foreach (LightweightEntity child in entity.GetLogicalChildren())
            {
                if (this.CheckVisibilityRecursive(requester, child))
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Base rule: every entity passes; overrides decide per requester and entity.
        /// </summary>
        protected virtual bool CheckVisibility(EntityTreeNodeViewModel requester, LightweightEntity entity)
        {
            return true;
        }

        /// <summary>
        /// Called when [expanded changed].
        /// </summary>
        protected virtual void OnExpandedChanged()
        {
            if (IsExpanded)
            {
                if (!NodesInitialized())
                {
                    // Sorting is suspended while loading, so inserted children are not re-sorted
                    // one by one; the loaded subtree is then sorted once. Children created during
                    // loading copy the suspended flag in ProcessChildModel, and ResumeSort clears
                    // it again.
                    SuspendSort();
                    NodesInitialize();
                    ResumeSort();
                    SortNodesRecursive();
                }
                // Collapses again when no visible child was found, unless ForceExpand is set. This
                // assignment re-enters OnExpandedChanged only on the change to false, where
                // nothing more happens.
                IsExpanded = IsExpanded && (Nodes.Count > 0 || ForceExpand);
            }
        }

        /// <summary>
        /// Determines whether entity is equal or subtype of the given type.
        /// </summary>
        /// <param name="superType">Type of the super.</param>
        /// <param name="typeToCheck">The type to check.</param>
        /// <returns></returns>
        protected virtual bool IsEqualOrSubtypeOf(Base.EntityType superType, Base.EntityType typeToCheck)
        {
            // Returns false when InstallationManager finds no installation for this node's
            // InstallationID.
            InstallationFacade installation = InstallationManager.GetInstance().GetInstallation(InstallationID);

            if (installation == null)
            {
                return false;
            }

            return installation.IsEqualOrSubtypeOf(superType, typeToCheck);
        }

        /// <summary>
        /// Determines whether the specified <see cref="EntityTreeNodeViewModel" />, is equal to this instance.
        /// </summary>
        /// <param name="that">The <see cref="EntityTreeNodeViewModel" /> to compare with this instance.</param>
        /// <returns>
        ///   <c>true</c> if the other <see cref="EntityTreeNodeViewModel" /> is the same as this instance; otherwise, <c>false</c>.
        /// </returns>
        public virtual bool Equals(EntityTreeNodeViewModel that)
        {
            // Identity is the installation plus the entity ID, not the reference. AddNode,
            // MakeChildVisible and MakeChildInvisible use it to keep a second node for the same
            // entity out of a list.
            if (that != null)
            {
                if (this.InstallationID.Equals(that.InstallationID))
                {
                    return this.ID == that.ID;
                }
            }
            return false;
        }

        /// <summary>
        /// Returns a <see cref="System.String" /> that represents this instance.
        /// </summary>
        /// <returns>
        /// A <see cref="System.String" /> that represents this instance.
        /// </returns>
        public override string ToString()
        {
            // Example output: 5, Text = "Door", Type = "COMMON_Device", Nodes (visible/invisible)
            // = 3/1. A placeholder node shows "not loaded" instead of the counts.
            return string.Format("{0}, Text = \"{1}\", Type = \"{2}\", Nodes (visible/invisible) = {3}", this.ID, this.Text,
                this.EntityModel.Type.ToString(), NodesInitialized() ? Nodes.Count + "/" + InvisibleNodes.Count : "not loaded");
        }
    }
}
