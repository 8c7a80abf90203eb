using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using SolneDor.Base;
using SolneDor.BusinessLogic;
using SolneDor.Controls.ViewModels.EntityTree.Filters;
using SolneDor.Controls.ViewModels.Activity;

namespace SolneDor.Controls.ViewModels.EntityTree
{
    /// <summary>
    /// This class builds a <see cref="TreeNodeViewModel"/> object for a given filtered entity base tree.
    /// </summary>
    internal class TreeNodeViewModelBuilder
    {
        #region Properties

        /// <summary>
        /// Gets the parent <see cref="FilterableEntityTreeViewModel"/> object model.
        /// </summary>
        public FilterableEntityTreeViewModel ParentModel { get; }

        /// <summary>
        /// Gets a list of <see cref="ILightweightEntity"/>.
        /// </summary>
        public List<ILightweightEntity> Entities { get; }

        /// <summary>
        /// Gets the entities which are checked currently.
        /// </summary>
        internal List<ILightweightEntity> CheckedEntries { get; } = new List<ILightweightEntity>();

        /// <summary>
        /// Gets the used <see cref="IFilterProvider"/> object.
        /// </summary>
        public IFilterProvider FilterProvider { get; private set; }

        /// <summary>
        /// Gets a value which indicates whether to display the content of the last dynamic entities of each branch or
        /// not. This setting is valid for the whole tree.
        /// </summary>
        public bool HideSubBranches { get; private set; }

        /// <summary>
        /// Gets the used <see cref="IToolTipProvider"/> object.
        /// </summary>
        public IToolTipProvider ToolTipProvider { get; private set; }

        /// <summary>
        /// Gets the used <see cref="IIsCheckableProvider"/> object.
        /// </summary>
        public IIsCheckableProvider IsCheckableProvider { get; private set; }

        /// <summary>
        /// Filled from worker tasks, so access is locked; it is never cleared, so later roots also
        /// expand earlier checked nodes' parents.
        /// </summary>
        private readonly List<TreeNodeViewModel> _nodesToOpen = new List<TreeNodeViewModel>(16);

        #endregion

        /// <summary>
        /// Create an instance of <see cref="TreeNodeViewModelBuilder"/>.
        /// </summary>
        /// <param name="parentModel">The parent <see cref="FilterableEntityTreeViewModel"/> object.</param>
        /// <param name="entities">The list of <see cref="ILightweightEntity"/> to display.
        /// </param>
        public TreeNodeViewModelBuilder(FilterableEntityTreeViewModel parentModel, List<ILightweightEntity> entities)
        {
            ParentModel = parentModel;
            Entities = entities;
            FilterProvider = new NoFilterProvider(); //Filters items out (default: no filter)
        }

        /// <summary>
        /// Create an instance of <see cref="TreeNodeViewModelBuilder"/>.
        /// </summary>
        /// <param name="parentModel">The parent <see cref="FilterableEntityTreeViewModel"/> object.</param>
        /// <param name="entity">The <see cref="ILightweightEntity"/> to display.
        /// </param>
        public TreeNodeViewModelBuilder(FilterableEntityTreeViewModel parentModel, ILightweightEntity entity)
            : this(parentModel, new List<ILightweightEntity> { entity })
        { }

        /// <summary>
        /// Sets the entities which are checked currently.
        /// </summary>
        /// <param name="checkedEntries">The list of <see cref="ILightweightEntity"/>.</param>
        /// <returns>The current <see cref="TreeNodeViewModelBuilder"/> to enable a fluent API.</returns>
        public TreeNodeViewModelBuilder WithCheckedEntries(IEnumerable<ILightweightEntity> checkedEntries)
        {
            if(checkedEntries != null)
                CheckedEntries.AddRange(checkedEntries);

            return this;
        }

        /// <summary>
        /// Sets a <see cref="IFilterProvider"/> which should be used to filter the <see cref="ILightweightEntity"/>
        /// for creating the <see cref="TreeNodeViewModel"/> tree.
        /// </summary>
        /// <param name="filterProvider">The IFilterProvider object to use.</param>
        /// <returns>The current <see cref="TreeNodeViewModelBuilder"/> to enable a fluent API.</returns>
        public TreeNodeViewModelBuilder WithFilter(IFilterProvider filterProvider)
        {
            FilterProvider = filterProvider;
            return this;
        }

        /// <summary>
        /// Sets a value which indicates whether to display the content of the last dynamic entities of each branch or not.
        /// This setting is valid for the whole tree.
        /// </summary>
        /// <param name="hideSubBranches">A value which indicates whether to display the content of the last dynamic
        /// entities of each branch or not. This setting is valid for the whole tree.</param>
        /// <returns>The current <see cref="TreeNodeViewModelBuilder"/> to enable a fluent API.</returns>
        public TreeNodeViewModelBuilder WithHideSubBranches(bool hideSubBranches)
        {
            HideSubBranches = hideSubBranches;
            return this;
        }

        /// <summary>
        /// Sets the <see cref="IToolTipProvider"/> which should be used to enable/disable ToolTips
        /// </summary>
        /// <param name="toolTipProvider">The function object to retrieve the ToolTip for a given
        /// <see cref="ILightweightEntity"/></param>
        /// <returns>The current <see cref="TreeNodeViewModelBuilder"/> to enable a fluent API.</returns>
        public TreeNodeViewModelBuilder WithToolTipProvider(IToolTipProvider toolTipProvider)
        {
            ToolTipProvider = toolTipProvider;
            return this;
        }

        /// <summary>
        /// Sets the <see cref="IIsCheckableProvider"/> functor to evaluate if the entry is checkable.
        /// </summary>
        /// <param name="isCheckableProvider">The function object to check, if the TreeEntry is: IsCheckable</param>
        /// <returns>The current <see cref="TreeNodeViewModelBuilder"/> to enable a fluent API.</returns>
        public TreeNodeViewModelBuilder WithIsCheckableProvider(IIsCheckableProvider isCheckableProvider)
        {
            IsCheckableProvider = isCheckableProvider;
            return this;
        }

        #region Methods

        internal TreeNodeViewModel CreateTreeNode(ILightweightEntity entity)
        {
            TreeNodeViewModel node = new TreeNodeViewModel(ParentModel, entity);
            node.ToolTipProvider = ToolTipProvider;
            node.IsCheckableProvider = IsCheckableProvider;
            // Checked nodes are remembered so their ancestors can be expanded after the tree is
            // built.
            if (CheckedEntries.Contains(entity))
            {
                // Setting IsChecked registers the node with the parent model at build time.
                node.IsChecked = true;
                lock (_nodesToOpen)
                {
                    _nodesToOpen.Add(node);
                }
            }

            return node;
        }

        /// <summary>
        /// Builds and returns a collection of <see cref="TreeNodeViewModel"/> objects.
        /// </summary>
        /// <returns>An <see cref="ObservableCollection{TreeNodeViewModel}"/> object containing the
        /// <see cref="TreeNodeViewModel"/> objects.</returns>
        public ObservableCollection<TreeNodeViewModel> BuildTreeNodeViewModels()
        {
            ObservableCollection<TreeNodeViewModel> resultList = new ObservableCollection<TreeNodeViewModel>();

            Entities.ForEach(entity =>
            {
                List<TreeNodeViewModel> rememberedVideoSourceNodes = new List<TreeNodeViewModel>();
                TreeNodeViewModel rootNode = CreateTreeNode(entity);
                rootNode.IsExpanded = true; // we always expand the root node

                List<ILightweightEntity> childList = new List<ILightweightEntity>(entity.GetLogicalChildrenInterfaces());
                BuildTree(rootNode, childList, rememberedVideoSourceNodes);

                // Video sources are regrouped only after the whole branch is built, because
                // grouping moves nodes between parents.
                rememberedVideoSourceNodes.ForEach(HandleVideoSource);
                // Sorting runs after regrouping so moved server nodes are placed too.
                rootNode.SortChildrenRecursive(new ActivityChoiceComparer());

                // if there are checked entries, expand all parent nodes to show them
                foreach (TreeNodeViewModel node in _nodesToOpen)
                {
                    // Walks up the parent chain, so regrouping must be done first for the chain to
                    // be right.
                    for (TreeNodeViewModel parent = node.ParentNode; parent != null; parent = parent.ParentNode)
                        parent.IsExpanded = true;
                }

                resultList.Add(rootNode);
            });

            return resultList;
        }

        private void BuildTree(TreeNodeViewModel newModel,
            List<ILightweightEntity> childList,
            List<TreeNodeViewModel> rememberedVideoSourceNodes)
        {
            // One task takes items from the shared list; the locks on the list, parent and
            // remembered nodes allow more tasks.
            Task[] tasks = new Task[1];
            for (int t = 0; t < tasks.Length; t++)
            {
                // childList is passed by ref into the lambda, so each task shares the same list.
                tasks[t] = new Task(() => { ProcessTopLevelChild(newModel, ref childList, rememberedVideoSourceNodes); });
                    tasks[t].Start();
            }

            foreach (Task task in tasks)
                task.Wait();
        }

        private void ProcessTopLevelChild(TreeNodeViewModel newModel,
            ref List<ILightweightEntity> childList,
            List<TreeNodeViewModel> rememberedVideoSourceNodes)
        {
            bool done = false;
            while(!done)
            {
                ILightweightEntity child;

                lock (childList)
                {
                    if (childList.Count == 0)
                    {
                        done = true;
                        continue;
                    }
                    child = childList[0];
                    // Taking and removing happens under one lock, so no child is handled twice.
                    childList.RemoveAt(0);
                }
                HandleChild(newModel, child, rememberedVideoSourceNodes);
            }
        }

        private void HandleChild(TreeNodeViewModel parent,
            ILightweightEntity child,
            List<TreeNodeViewModel> rememberedVideoSourceNodes)
        {
            // Filter out every node but the camera nodes
            TreeNodeViewModel childNode = GetValidChildNode(child, rememberedVideoSourceNodes);
            if (childNode == null) return;

            // The parent is locked because several tasks may add top-level children at once.
            lock (parent)
            {
                parent.AddChild(childNode);
            }
        }

        private static List<ILightweightEntity> SafelyGetVideoSourceChildren(ILightweightEntity videoServer)
        {
            // A missing server or child list gives an empty list instead of null.
            return videoServer?
                           .GetPhysicalChildrenInterfaces()?
                           .ToList()
                           .FindAll(e => e.IsEqualOrSubtypeOf(EntityType.VIDEO_SOURCE))
                       ?? new List<ILightweightEntity>();
        }

        private void HandleVideoSource(TreeNodeViewModel videoSourceNode)
        {
            ILightweightEntity videoServer = videoSourceNode.Entity.GetPhysicalParentInterface();
            if (videoServer == null) return;

            List<ILightweightEntity> directChildren = SafelyGetVideoSourceChildren(videoServer);
            // A server with a single camera is not shown; its triggers are hung under the video
            // source instead.
            if (directChildren.Count == 1)
            {
                AddVideoServerTriggers(videoSourceNode, videoServer);
                return;
            }

            // This video source has more than one camera. We have to move it to the appropriate videoServerNode.
            TreeNodeViewModel parentNode = videoSourceNode.ParentNode;
            TreeNodeViewModel videoServerNode = FindOrCreateVideoServerNode(parentNode, videoServer);
            // Removed from its logical place before regrouping, otherwise the camera would appear
            // twice.
            parentNode.Children.Remove(videoSourceNode); //remove video source node from logical tree (otherwise camera displayed twice)
            // A source without remaining children is dropped, not moved.
            if (videoSourceNode.HasChildNodes) //videosource may have filtered out (no camera triggers child)
            {
                videoServerNode.AddChild(videoSourceNode); //add video source node to physical tree
                //cameras and triggers stay as they are
            }
        }

        private TreeNodeViewModel FindOrCreateVideoServerNode(TreeNodeViewModel parentNode,
            ILightweightEntity videoServer)
        {
            // An existing server node under the same parent is reused, so several sources share
            // one server node.
            TreeNodeViewModel videoServerNode = parentNode.Children.Find(e => e.EntityId == videoServer.ID);
            if (videoServerNode == null)
            {
                videoServerNode = CreateTreeNode(videoServer);
                parentNode.AddChild(videoServerNode);
                // Triggers are added once, only when the server node is first created.
                AddVideoServerTriggers(videoServerNode, videoServer);
            }
            return videoServerNode;
        }

        private void AddVideoServerTriggers(TreeNodeViewModel parentNode, ILightweightEntity videoServer)
        {
            videoServer.GetLogicalChildrenInterfaces().ToList()
                .FindAll(child => FilterProvider.IsValid(child))
                .ForEach(child => parentNode.AddChild(CreateTreeNode(child)));

            //Remark: Somewhat incorrect, but told to ignore according to SWE-3942
            //1) As the triggers are filtered for video servers only, and not for cameras, the videoserver's trigger are requested also when the camera is checked
            //2) As the trigger visible if the cameras are checked, checking the video source will check the triggers as
            //   well without any direct indication, so bugs (Exports) are hard to find
        }

        private TreeNodeViewModel GetValidChildNode(ILightweightEntity entity,
            List<TreeNodeViewModel> rememberedVideoSourceNodes) {

            // A matching entity becomes a node and its own children are not examined.
            if (FilterProvider.IsValid(entity)) {
                //Filter out every node but the camera nodes
                return CreateTreeNode(entity);
            }
            return ProcessChildren(entity, entity.GetLogicalChildrenInterfaces(), rememberedVideoSourceNodes);
        }

        private bool HideCurrentBranch(ILightweightEntity entity) {
            // Only entities with a nonzero branch id are hidden when the option is on.
            return HideSubBranches && entity.GetBranchID() != 0;
        }

        private TreeNodeViewModel ProcessChildren(ILightweightEntity entity,
            IEnumerable<ILightweightEntity> children,
            List<TreeNodeViewModel> rememberedVideoSourceNodes) {
            //Filter out every node but the camera nodes
            List<ILightweightEntity> childList = children.ToList();
            // Leaves, video servers and hidden branches produce no node; servers come back only
            // through grouping.
            if (!childList.Any() ||
                entity.IsEqualOrSubtypeOf(EntityType.VIDEO_SERVER) || //NOTE: VideoServer triggers alone should lead to failure.
                                                                      //Video source may have multiple cameras.
                                                                      //So do not filter video servers.
                HideCurrentBranch(entity))
                return null;
            TreeNodeViewModel parentNode = null;
            childList.ForEach(e =>
            {
                TreeNodeViewModel childNode = GetValidChildNode(e, rememberedVideoSourceNodes);
                {
                    if (childNode != null) {
                        // The parent node is created lazily, so entities without a valid
                        // descendant never get a node.
                        if (parentNode == null) {
                            parentNode = CreateTreeNode(entity);
                        }

                        parentNode.AddChild(childNode);
                    }
                }
            });

            if (entity.IsEqualOrSubtypeOf(EntityType.VIDEO_SOURCE))
            {
                // A source with no valid children still gets a node if its server has valid
                // logical children.
                if (parentNode == null && HasVideoServerValidActivities(entity)) {
                    parentNode = CreateTreeNode(entity); //If video source has valid activities, create this video source anyway ...
                }
                if (parentNode != null) {
                    // Remembered sources are shared with other tasks, so adding is locked.
                    lock (rememberedVideoSourceNodes) {
                        rememberedVideoSourceNodes.Add(parentNode); //.. and remember video source for grouping by video server
                                                                    //or removing if video source unused
                    }
                }
            }

            return parentNode;
        }

        private bool HasVideoServerValidActivities(ILightweightEntity entity) {
            // Returns false if the source has no physical parent.
            return entity.GetPhysicalParentInterface()?.GetLogicalChildrenInterfaces().ToList()
                       .Find(child => FilterProvider.IsValid(child)) != null;
        }

        internal bool IsParentVideoServer(ILightweightEntity entity) {
            if (!entity.IsEqualOrSubtypeOf(EntityType.VIDEO_SOURCE)) return false;
            ILightweightEntity parentEntitiy = entity.GetPhysicalParentInterface();
            // True only for a video source whose physical parent is a video server.
            return parentEntitiy != null && parentEntitiy.IsEqualOrSubtypeOf(EntityType.VIDEO_SERVER);
        }

        #endregion
    }
}
