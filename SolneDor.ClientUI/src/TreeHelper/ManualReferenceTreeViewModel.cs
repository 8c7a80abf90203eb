/*
 * Builds and owns the tree of cameras offered for manual reference comparison in one installation.
 * Construction walks the installation's logical tree to collect active cameras the user may read
 * or reference. It then loads the previously expanded folder names and marked camera IDs from the
 * configuration, assembles folder nodes bottom-up from the cameras' parent IDs, and reapplies the
 * saved state. Property-change handlers on the nodes keep the marked and processed counters and
 * the expanded-name set current. Save writes the expanded names and marked IDs back to the
 * configuration object, and Dispose releases the entity agent.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using SolneDor.Base;
using SolneDor.Base.Configuration;
using SolneDor.Controls.ViewModels;
using SolneDor.ImageResources;
using SolneDor.BusinessLogic;

namespace SolneDor.ClientUI.TreeHelper
{
    public class ManualReferenceTreeViewModel: BaseViewModel, IDisposable
    {
        #region Private Variables

        /// <summary>
        /// Icon size passed to every ImageIdentifier created here.
        /// </summary>
        private static readonly int ImageSize = 16;
        private readonly List<CameraNodeViewModel> _cameraListProperty;
        private readonly IEntityAgent _entityAgent;
        /// <summary>
        /// Names of the folders currently expanded, loaded from configuration and kept current by
        /// OnExpandedChanged. The set is keyed by name, so folders with the same name share one
        /// entry.
        /// </summary>
        private HashSet<string> _expandedNodeCollection;
        /// <summary>
        /// Camera IDs read from configuration; used to restore marks while the tree is built.
        /// </summary>
        private HashSet<long> _markedNodeCollection;
        private int _numberOfMarkedCamerasProperty;
        private int _numberOfProcessedCamerasProperty;

        #endregion

        #region Tree view - related properties

        /// <summary>
        /// Root elements within the video installation structure.
        /// </summary>
        public List<BaseNodeViewModel> Roots { get; private set; }

        /// <summary>
        /// Starts at zero and follows mark changes through OnMarkedChanged. This includes marks
        /// restored during construction, since the handlers are attached before those marks are
        /// applied.
        /// </summary>
        public int NumberOfMarkedCameras
        {
            get
            {
                return _numberOfMarkedCamerasProperty;
            }
            set
            {
                SetProperty(ref _numberOfMarkedCamerasProperty, value);
            }
        }

        /// <summary>
        /// Counts cameras that have been accepted or rejected at least once; each camera adds one
        /// at most.
        /// </summary>
        public int NumberOfProcessedCamerasCameras
        {
            get
            {
                return _numberOfProcessedCamerasProperty;
            }
            set
            {
                SetProperty(ref _numberOfProcessedCamerasProperty, value);
            }
        }

        #endregion
        
        #region Enumerable properties

        /// <summary>
        /// Gets the camera nodes of this tree model that are marked to compare.
        /// </summary>
        public IEnumerable<CameraNodeViewModel> MarkedCameras
        {
            get
            {
                // Filtered lazily, so each enumeration reflects the current marks.
                return CameraList.Where(camera => (camera.IsMarkedToCompare == true));
            }
        }

        public IEnumerable<CameraNodeViewModel> ReverseMarkedCameras
        {
            get
            {
                return CameraListBackwards.Where(camera => camera.IsMarkedToCompare == true);
            }
        }

        public IEnumerable<CameraNodeViewModel> CameraList
        {
            get
            {
                return _cameraListProperty;
            }
        }

        public IEnumerable<CameraNodeViewModel> CameraListBackwards
        {
            get
            {
                // The iterator walks the list from the last index to the first on each
                // enumeration.
                for (int i = _cameraListProperty.Count - 1; i >= 0; i--)
                {
                    yield return _cameraListProperty[i];
                }
            }
        }

        #endregion

        public ManualReferenceTreeViewModel(Guid installationID)
        {
            _entityAgent = InstallationManager.GetInstance().GetInstallation(installationID).EntityAgent;

            // Order matters here. The camera list seeds GetNodeRoot, and LoadUserConfiguration
            // must fill the saved sets before GetNodeRoot restores marks and expansions from them.
            _cameraListProperty = GetCameras();

            LoadUserConfiguration();

            BaseNodeViewModel rootNode = GetNodeRoot();

            // There is always exactly one root: the node of the installation's root entity.
            Roots = new List<BaseNodeViewModel>() { rootNode };
        }

        public void Dispose()
        {
            _entityAgent.Dispose();
        }

        /// <summary>
        /// Sets the expand flag for the path nodes that were stored as expanded.
        /// </summary>
        /// <param name="pathsDictionary">Dictionary with the path nodes</param>
        private void SetExpandedMarksForPathNodes(Dictionary<long, PathNodeViewModel> pathsDictionary)
        {
            // Matching is by name. Each folder whose name was saved is set to true, which expands
            // only the folder itself.
            var expandedNodes = pathsDictionary.Values.Where(node => _expandedNodeCollection.Contains(node.Name));

            foreach (var pathNode in expandedNodes)
            {
                pathNode.IsExpanded = true;
            }
        }
        /// <summary>
        /// Sets the marked flag for the camera nodes that were stored as marked. 
        /// </summary>
        private void SetMarkedFlagsForCameraNodes()
        {
            var markedCameras = CameraList.Where(camera => _markedNodeCollection.Contains(camera.Id));

            foreach (var camera in markedCameras)
            {
                // The public setter makes each parent recompute its mark and fires
                // OnMarkedChanged, so parents must already be linked. This is why the call runs
                // after the tree is assembled.
                camera.IsMarkedToCompare = true;
            }
        }

        private void LoadUserConfiguration()
        {
            Configuration conf = ConfigurationManager.Conf;

            // Copied into hash sets for fast lookups while the tree is built and edited.
            _expandedNodeCollection  = new HashSet<string>(conf.ManualReferenceImageComparisonLastExpandedTree);
            _markedNodeCollection = new HashSet<long>(conf.ManualReferenceImageComparisonLastCheckedCameras);
        }

        /// <summary>
        /// Creates the tree view root based on the current entity agent.
        /// </summary>
        private BaseNodeViewModel GetNodeRoot()
        {
            // Every camera starts without a parent. Folder nodes created below are queued too,
            // until they reach the root.
            Queue<BaseNodeViewModel> elementsWithoutParents = new Queue<BaseNodeViewModel>(_cameraListProperty);

            Dictionary<long, PathNodeViewModel> pathsDictionary = new Dictionary<long, PathNodeViewModel>();

            var rootEntity = _entityAgent.GetRootEntity();

            long rootParentID = rootEntity.ID;

            // Example: root R holds folder F with cameras C1 and C2. C1's parent F is not known
            // yet, so F is fetched, given C1, and queued. C2 then finds F and is appended. F's
            // parent R is not known, so R is fetched and given F, but R is not queued because it
            // is the root. The loop ends with R holding F.
            while (elementsWithoutParents.Count > 0)
            {
                long currentElementParentID = elementsWithoutParents.Peek().ParentId;

                // Check if parent of current node exists already
                if (pathsDictionary.ContainsKey(currentElementParentID))
                {
                    BaseNodeViewModel currentNode = elementsWithoutParents.Dequeue();

                    var currentNodeAsPathNode = currentNode as PathNodeViewModel;

                    // Separates the camera nodes into the separate list, so they will be always under the tree path nodes.
                    if (currentNodeAsPathNode != null)
                    {
                        // Folders are inserted before the first camera child, so in each parent
                        // all folders come before the cameras.
                        int insertionIndex = GetInsertionIndexForFolders(pathsDictionary[currentElementParentID]);

                        pathsDictionary[currentElementParentID].Children.Insert(insertionIndex, currentNodeAsPathNode);
                    }
                    else
                    {
                        // For cameras just add to the end of the list
                        pathsDictionary[currentElementParentID].Children.Add(currentNode);
                    }

                    // CameraNodeViewModel and PathNodeViewModel use these parent links to pass
                    // marks and expansion upward.
                    currentNode.Parent = pathsDictionary[currentElementParentID];
                }
                else
                {
                    // When the parent has not been seen yet, its entity is fetched and a folder
                    // node is built for it. The new node's ParentId is its logical parent, so the
                    // chain continues upward.
                    var newParent = _entityAgent.GetLightweightEntity(currentElementParentID);

                    var newPathNode = new PathNodeViewModel(
                        newParent.ID,
                        newParent.Name,
                        newParent.Type,
                        newParent.LogicalParentID,
                        new ImageIdentifier(newParent.InstallationID, newParent.MediaID, ImageSize));

                    pathsDictionary.Add(newPathNode.Id, newPathNode);

                    elementsWithoutParents.Peek().Parent = newPathNode;
                    newPathNode.Children.Add(elementsWithoutParents.Dequeue()); // Add it to the end of the children list no need to take care for the paths

                    // The root's own parent is never fetched; any other new folder waits in the
                    // queue for its parent.
                    if (currentElementParentID != rootParentID)
                    {
                        elementsWithoutParents.Enqueue(newPathNode);
                    }
                }
            }

            // Hooking first lets the expansions restored next pass through OnExpandedChanged in
            // the same way as user actions.
            HookExpandedChangeForPathNodes(pathsDictionary);
            SetMarkedFlagsForCameraNodes();
            SetExpandedMarksForPathNodes(pathsDictionary);

            // The root is in the dictionary only if at least one camera was found. With none, a
            // childless root node is built instead, and it gets no expansion handler.
            if (pathsDictionary.ContainsKey(rootParentID))
            {
                return pathsDictionary[rootParentID];
            }
            else
            {
                var singlePath = _entityAgent.GetLightweightEntity(rootParentID);

                return new PathNodeViewModel(
                    singlePath.ID,
                    singlePath.Name,
                    singlePath.Type,
                    singlePath.LogicalParentID,
                    new ImageIdentifier(singlePath.InstallationID, singlePath.MediaID, ImageSize));
            }
        }

        private static int GetInsertionIndexForFolders(PathNodeViewModel parent)
        {
            // Counts the leading non-camera children. For children [P1, P2, C1] the result is 2,
            // so a new folder lands after P2 and before C1.
            int insertionIndex = parent.Children.TakeWhile(childNode => !(childNode is CameraNodeViewModel)).Count();

            return insertionIndex;
        }

        private void HookExpandedChangeForPathNodes(Dictionary<long, PathNodeViewModel> pathsDictionary)
        {
            foreach (var node in pathsDictionary.Values)
            {
                node.PropertyChanged += OnExpandedChanged;
            }
        }

        private void OnExpandedChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "IsExpanded")
            {
                PathNodeViewModel currentNode = (PathNodeViewModel)sender;

                // The base setter never stores null, so any value other than true is treated as
                // collapsed and the name is dropped.
                if (currentNode.IsExpanded == true)
                {
                    if (!_expandedNodeCollection.Contains(currentNode.Name))
                    {
                        _expandedNodeCollection.Add(currentNode.Name);
                    }
                }
                else
                {
                    if (_expandedNodeCollection.Contains(currentNode.Name))
                    {
                        _expandedNodeCollection.Remove(currentNode.Name);
                    }
                }
            }
        }

        /// <summary>
        /// Gets a list of all CameraTreeViewModels connected to this tree model.
        /// </summary>
        /// <returns>List of CameraTreeViewModels connected to this tree model.</returns>
        private List<CameraNodeViewModel> GetCameras()
        {
            // Breadth-first walk over logical children, starting at the root.
            LightweightEntity rootEntity = _entityAgent.GetRootEntity();

            Queue<LightweightEntity> entityQueue = new Queue<LightweightEntity>();
            entityQueue.Enqueue(rootEntity);
            List<CameraNodeViewModel> cameraList = new List<CameraNodeViewModel>();

            while (entityQueue.Count > 0)
            {
                foreach (var child in entityQueue.Dequeue().GetLogicalChildren())
                {
                    // A camera is kept only if both Enabled and InheritedEnabled are true and the
                    // user has either the ManualRead or the ManualReference right.
                    if (child.IsEqualOrSubtypeOf(EntityType.CameraEntity) && IsActive(child))
                    {
                        if (child.CurrentUserHasRight(RightType.ManualRead) || child.CurrentUserHasRight(RightType.ManualReference))
                        {
                            CameraNodeViewModel cameraNode = CreateCameraNode(child);

                            cameraList.Add(cameraNode);
                        }
                    }
                    // So far only directories (folders), cluster of cameras and generic types can contain a camera directly
                    else if (child.Type == EntityType.Directory || child.Type == EntityType.Generic || child.Type == EntityType.CameraCluster)
                    {
                        // Only Directory, Generic and CameraCluster entities are searched further;
                        // entities of any other type, and everything beneath them, are skipped.
                        entityQueue.Enqueue(child);
                    }
                }
            }

            return cameraList;
        }

        private CameraNodeViewModel CreateCameraNode(LightweightEntity child)
        {
            CameraNodeViewModel cameraNode = new CameraNodeViewModel(
                child.ID,
                child.Name,
                child.Type,
                child.LogicalParentID,
                new ImageIdentifier(child.InstallationID, child.MediaID, ImageSize), child);

            // The handlers go on before the node is placed in the tree, so the counters see every
            // later change, including restored marks.
            cameraNode.PropertyChanged += OnMarkedChanged;
            cameraNode.PropertyChanged += OnComparisonChanged;

            return cameraNode;
        }

        private void OnComparisonChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "IsAccepted" || e.PropertyName == "IsRejected")
            {
                CameraNodeViewModel currentNode = (CameraNodeViewModel)sender;

                // Only the first accept or reject counts. Later toggles, and the clearing of the
                // opposite flag, find the flag already false.
                if (currentNode.IsFirstTimeComparison == true)
                {
                    NumberOfProcessedCamerasCameras++;

                    currentNode.IsFirstTimeComparison = false;
                }
            }
        }

        private void OnMarkedChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "IsMarkedToCompare")
            {
                CameraNodeViewModel currentNode = (CameraNodeViewModel)sender;

                // A null mark changes neither count.
                if (currentNode.IsMarkedToCompare == true)
                {
                    NumberOfMarkedCameras++;
                }
                else if (currentNode.IsMarkedToCompare == false)
                {
                    NumberOfMarkedCameras--;
                }
            }
        }

        private bool IsActive(LightweightEntity cameraEntity)
        {
            // The camera's own flag and its inherited flag must both be set.
            return cameraEntity.Enabled && cameraEntity.InheritedEnabled;
        }

        public void Save()
        {
            Configuration conf = ConfigurationManager.Conf;

            // Replaces both saved lists with the current expanded names and the IDs of the cameras
            // whose mark is true.
            conf.ManualReferenceImageComparisonLastExpandedTree = _expandedNodeCollection.ToList();
            conf.ManualReferenceImageComparisonLastCheckedCameras = CameraList.Where(camera => camera.IsMarkedToCompare == true).Select(camera => camera.Id).ToList();
        }
    }
}
