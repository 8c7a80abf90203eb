/*
 * Holds a camera tree rooted at one installation's root entity and lets the user step through the
 * checked cameras. CheckedCameras is rebuilt from the tree on each access, and the stepping
 * methods move the selection through its indexes, wrapping at both ends. Expand and collapse
 * callbacks from the nodes keep ExpandedNodes in step with what is open. Selecting a node raises
 * SelectedChangedEvent.
 */
using SolneDor.Base;
using SolneDor.BusinessLogic;
using System;
using System.Collections.Generic;
using System.Linq;

namespace SolneDor.Controls.ViewModels.TreeViews
{
    public class ManualReferenceImageComparisonTreeViewModel : ExtendedEntityTreeViewModel
    {
        public List<ManualReferenceImageComparisonTreeNodeViewModel> CheckedCameras
        {
            get
            {
                // Only camera nodes count; a checked folder adds its checked cameras, not itself.
                return EntityTreeViewModelExtensions.FindCheckedNodes(this)
                    .FindAll(t => t.EntityModel.IsEqualOrSubtypeOf(EntityType.SimpleCamera)).Cast<ManualReferenceImageComparisonTreeNodeViewModel>().ToList();
            }
        }

        public event Action<ManualReferenceImageComparisonTreeNodeViewModel> SelectedChangedEvent;
        /// <summary>
        /// Holds node headers, not IDs, with no duplicates as long as only the two handlers below
        /// change it.
        /// </summary>
        public List<string> ExpandedNodes = new List<string>();
        protected ManualReferenceImageComparisonTreeViewModel() { }
        public ManualReferenceImageComparisonTreeViewModel(Guid installationId)
            : base()
        {
            var rootEntity = InstallationManager.GetInstance().GetInstallation(installationId).EntityAgent.GetRootEntity();

            var expandedCallback = new Action<string>(HandleExpandedNode);
            var collapsedCallback = new Action<string>(HandleCollapsedNode);

            var node = (new ManualReferenceImageComparisonTreeNodeViewModel(expandedCallback, collapsedCallback));
            // The root uses Branch loading and TOP_DOWN visibility; its children get the callbacks
            // through CreateNewTreeNodeViewModel.
            node.SetModel(rootEntity, TreeLoadingLogic.Branch, TreeVisibilityLogic.TOP_DOWN);
            Roots.Add(node);
        }

        protected void HandleCollapsedNode(string header)
        {
            if (ExpandedNodes.Contains(header))
                ExpandedNodes.Remove(header);
        }

        protected void HandleExpandedNode(string header)
        {
            if (!ExpandedNodes.Contains(header))
                ExpandedNodes.Add(header);
        }

        public void DeselectCamera()
        {
            if (GetSelectedCameraIndex() == null)
                return;

            // Only when the selected camera is the last in the list does selection step to the
            // previous index (with one camera it reselects itself).
            if (GetSelectedCameraIndex() == CheckedCameras.Count - 1)
            {
                GoToNextCamera();
            }
        }

        public void SetFirstCamera()
        {
            // Selects the last checked camera, because stepping forward moves toward index 0.
            // Does nothing if no camera is checked.
            int current = CheckedCameras.Count - 1;
            if (current < 0)
                return;
            CheckedCameras[current].IsSelected = true;
        }

        public void GoPreviousCamera(object o)
        {
            int? current = GetSelectedCameraIndex();
            if (current == null || CheckedCameras.Count == 0)
                return;
            // Moves toward the end of the list and wraps to 0. Example: with 3 checked cameras,
            // index 2 goes to 0, index 1 to 2. An index of -1 (selection not a checked camera)
            // also lands on 0.
            current = current == CheckedCameras.Count - 1 ? 0 : current + 1;
            CheckedCameras[(int)current].IsSelected = true;
        }

        public ManualReferenceImageComparisonTreeNodeViewModel GoToNextCamera()
        {
            int? current = GetSelectedCameraIndex();
            if (current == null)
                return null;
            // Moves toward index 0 and wraps to the last. Example: with 3 checked cameras, index 0
            // goes to 2, index 2 to 1. An index of -1 gives -2, so null is returned and nothing is
            // selected.
            current = current == 0 ? CheckedCameras.Count - 1 : current - 1;
            if (current >= 0)
            {
                ManualReferenceImageComparisonTreeNodeViewModel camera = CheckedCameras[(int)current];
                camera.IsSelected = true;
                return camera;
            }
            else
                return null;
        }

        public int NumberOfProcessedCameras
        {
            get
            {
                int i = 0;
                foreach (ManualReferenceImageComparisonTreeNodeViewModel node in CheckedCameras)
                {
                    // A camera counts once it has been accepted or rejected; unchecked cameras are
                    // not counted.
                    if (node.Accepted != null)
                        ++i;
                }
                return i;
            }
        }

        protected override void OnSelectedChanged()
        {
            if (SelectedEntry != null)
            {
                ManualReferenceImageComparisonTreeNodeViewModel node = SelectedEntry as ManualReferenceImageComparisonTreeNodeViewModel;
                if (node != null)
                {
                    // Raised only for nodes of this view model type.
                    SelectedChangedEvent?.Invoke(node);
                }
            }
        }

        private int? GetSelectedCameraIndex()
        {
            ManualReferenceImageComparisonTreeNodeViewModel current = (ManualReferenceImageComparisonTreeNodeViewModel)SelectedEntry;
            // IndexOf yields -1, never null, when the selected node is not a checked camera.
            return CheckedCameras.IndexOf(current);
        }
    }
}
