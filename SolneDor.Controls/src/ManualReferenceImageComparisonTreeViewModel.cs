/*
 * Tree view model for choosing and stepping through cameras in manual reference-image comparison.
 * The constructor builds one root node from an installation's root entity. That node is wired to
 * callbacks that keep ExpandedNodes in step with the expand and collapse state of nodes, keyed by
 * their text. CheckedCameras returns the checked external-software nodes in the order
 * FindCheckedNodes yields them, and the navigation methods index into that list. When the
 * selection changes to a node of this type, SelectedChangedEvent is raised with that node.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SolneDor.BusinessLogic;
using SolneDor.Base;
using System.Data;
using System.Windows;

namespace SolneDor.Controls
{
    public class ManualReferenceImageComparisonTreeViewModel : ExtendedEntityTreeViewModel
    {
        public List<ManualReferenceImageComparisonTreeNodeViewModel> CheckedCameras
        {
            // Every access walks the tree again with forceLoad false and builds a new list, so
            // methods that read it several times repeat the walk.
            get { return EntityTreeViewModelExtensions.FindCheckedNodes(this).FindAll(t => t.EntityModel.IsEqualOrSubtypeOf(EntityType.EXTERNAL_SOFTWARE_ID)).Cast<ManualReferenceImageComparisonTreeNodeViewModel>().ToList(); }
        }
        /// <summary>
        /// Holds node texts; the Contains checks in the two handlers keep entries unique.
        /// </summary>
        public List<string> ExpandedNodes = new List<string>();
        public event Action<ManualReferenceImageComparisonTreeNodeViewModel> SelectedChangedEvent;
        protected ManualReferenceImageComparisonTreeViewModel()
        {
        }
        public ManualReferenceImageComparisonTreeViewModel(Guid installationId)
        {
            var root = InstallationManager.GetInstance().GetInstallation(installationId).EntityAgent.GetRootEntity();
            Action<string> handleExpandedNode = HandleExpandedNode;
            Action<string> handleCollaspedNode = HandleCollapsedNode;

            var rootNode = new ManualReferenceImageComparisonTreeNodeViewModel(handleExpandedNode, handleCollaspedNode);
            rootNode.SetModel(root, TreeLoadingLogic.Branch, TreeVisibilityLogic.TopDown);
            Roots.Add(rootNode);
        }


        protected void HandleCollapsedNode(string header)
        {
            if (ExpandedNodes.Contains(header))
            {
                ExpandedNodes.Remove(header);
            }
        }
        protected void HandleExpandedNode(string header)
        {
            if (!ExpandedNodes.Contains(header))
            {
                ExpandedNodes.Add(header);
            }
        }

        public void DeselectCamera()
        {
            if(GetSelectedCameraIndex() == null)
            {
                return;
            }

            // Example: with three checked cameras and index 2 selected, GoToNextCamera moves the
            // selection to index 1.
            if (GetSelectedCameraIndex().Value == CheckedCameras.Count - 1) //Load next camera when the last camera was chosen
            {
                GoToNextCamera();
            }
        }

        /// <summary>
        /// Selects the last list entry, which is where stepping starts because GoToNextCamera
        /// counts downward.
        /// </summary>
        public void SetFirstCamera()
        {
            var index = CheckedCameras.Count - 1;
            if (index < 0)
            {
                return;
            }
            CheckedCameras[index].IsSelected = true;
        }
        public void GoPreviousCamera(object o)
        {
            var selectedCameraIndex = GetSelectedCameraIndex();
            if (selectedCameraIndex == null || CheckedCameras.Count == 0)
            {
                return;
            }

            // Counts upward and wraps: with three cameras, index 2 goes to 0 and index 0 goes to
            // 1. A selection outside the list (-1) goes to index 0.
            if (selectedCameraIndex == CheckedCameras.Count - 1)
            {
                selectedCameraIndex = 0;
            }
            else
            {
                selectedCameraIndex += 1;
            }
            CheckedCameras[selectedCameraIndex.Value].IsSelected = true;
        }

        public ManualReferenceImageComparisonTreeNodeViewModel GoToNextCamera()
        {
            var selectedCameraIndex = GetSelectedCameraIndex();
            if (selectedCameraIndex == null)
            {
                return null;
            }

            // Counts downward and wraps: with three cameras, index 0 goes to 2 and index 1 goes to
            // 0. A selection outside the list (-1) becomes -2, so the method returns null.
            if (selectedCameraIndex == 0)
            {
                selectedCameraIndex = CheckedCameras.Count - 1;
            }
            else
            {
                selectedCameraIndex -= 1;
            }

            if (selectedCameraIndex >= 0)
            {
                var selectedCamera = CheckedCameras[selectedCameraIndex.Value];
                selectedCamera.IsSelected = true;
                return selectedCamera;
            }

            return null;
        }

        /// <summary>
        /// Counts the checked cameras whose Accepted is non-null, meaning they were either accepted
        /// or rejected.
        /// </summary>
        public int NumberOfProcessedCameras
        {
            get
            {
                int sum = 0;

                foreach (var selectedCamera in CheckedCameras)
                {
                    if (selectedCamera.Accepted != null)
                        sum++;
                }

                return sum;
            }
        }
        protected override void OnSelectedChanged()
        {
            if (SelectedEntry != null)
            {
                var selectedCamera = SelectedEntry as ManualReferenceImageComparisonTreeNodeViewModel;
                if (selectedCamera != null && SelectedChangedEvent != null)
                {
                    SelectedChangedEvent(selectedCamera);
                }
            }
        }
        /// <summary>
        /// IndexOf returns an int, so the result is -1 rather than null when the selected node is
        /// not a checked camera.
        /// </summary>
        private int? GetSelectedCameraIndex()
        {
            var selectedCamera = (ManualReferenceImageComparisonTreeNodeViewModel)SelectedEntry;
            var selectedCameraIndex = CheckedCameras.IndexOf(selectedCamera);
            return selectedCameraIndex;
        }
    }
}
