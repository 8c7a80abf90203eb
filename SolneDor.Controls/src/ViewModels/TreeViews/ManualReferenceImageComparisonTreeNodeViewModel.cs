/*
 * Backs one node of a camera-selection tree for manual reference image comparison, with a
 * three-state check mark in CheckThree (true, false or null for mixed). A definite value is pushed
 * down to loaded children, and each change makes the parent recompute its own state from its
 * children, so marks stay consistent up to the root. Expanding or collapsing reports the node's
 * Text through callbacks that every child inherits. SetModel restores the expanded, checked and
 * selected state from configuration. Accept and Reject forward a verdict to
 * CameraPositionReportObject and record it in Accepted.
 */
using System;
using System.Linq;
using System.Windows.Input;
using SolneDor.Base;
using SolneDor.BusinessLogic;

namespace SolneDor.Controls.ViewModels.TreeViews
{
    public class ManualReferenceImageComparisonTreeNodeViewModel : EntityTreeNodeViewModel
    {
        public event Action<string> Expanded;
        public event Action<string> Collapsed;

        /// <summary>
        /// Stays null until Accept or Reject is called; the tree view counts non-null nodes as
        /// processed.
        /// </summary>
        private bool? _accepted;

        public bool? Accepted
        {
            get => _accepted;
            set => Set(ref _accepted, value);
        }

        /// <summary>
        /// Starts as false, not null, so a new node counts as unchecked rather than mixed.
        /// </summary>
        private bool? _checkThree = false;

        public bool? CheckThree
        {
            get => _checkThree;
            set
            {
                // Set runs first, so by the time SetIsChecked runs CheckThree already equals value
                // and its own assignment is skipped, which keeps the setter from recursing. A null
                // (mixed) value skips NodesInitialize and the push to children, but the parent is
                // still asked to recompute.
                Set(ref _checkThree, value);
                if (value != null)
                    NodesInitialize();
                SetIsChecked(value, true, true);
            }
        }

        public ICommand OnMouseDownCommand { get; private set; }
        public CameraPositionReportObject CameraPositionReportObject { get; set; }

        public ManualReferenceImageComparisonTreeNodeViewModel(Action<string> expanded, Action<string> collapsed)
        {
            Expanded = expanded;
            Collapsed = collapsed;
            // The command parameter is ignored; any mouse down simply checks the node.
            OnMouseDownCommand = new Base.RelayCommand(param => OnMouseDown());
        }

        public void Reject(bool noSignal, DateTime left, DateTime right)
        {
            // CameraPositionReportObject must be set before Accept or Reject, as both call it
            // unguarded.
            CameraPositionReportObject.Reject(noSignal, left, right);
            Accepted = false;
        }

        public void Accept(DateTime left, DateTime right)
        {
            CameraPositionReportObject.Accept(left, right);
            Accepted = true;
        }

        private void OnMouseDown()
        {
            IsChecked = true;
        }

        protected override void OnCheckedChanged()
        {
            // Mirrors the two-state IsChecked into CheckThree, which in turn propagates to
            // children and parent.
            CheckThree = IsChecked;
        }

        protected override void OnExpandedChanged()
        {
            base.OnExpandedChanged();
            if (IsExpanded)
                Expanded?.Invoke(Text);
            else
                Collapsed?.Invoke(Text);
        }

        protected override void OnSelectedEntryChanged(bool newValue)
        {
            // A node stays selected only if it is a camera; selecting a folder such as the world
            // or camera root clears its selection instead.
            if (newValue)
                IsSelected = EntityModel.IsEqualOrSubtypeOf(EntityType.SimpleCamera);
        }

        protected override EntityTreeNodeViewModel CreateNewTreeNodeViewModel()
        {
            // Children get the same callbacks, so expansion anywhere in the tree reaches the tree
            // view's ExpandedNodes list.
            return new ManualReferenceImageComparisonTreeNodeViewModel(Expanded, Collapsed);
        }

        protected override bool CheckVisibility(EntityTreeNodeViewModel requester, LightweightEntity entity)
        {
            // A top-level requester always shows its own entity, whatever its rights or type.
            if (requester.Parent == null)
            {
                if (requester.InstallationID.Equals(entity.InstallationID)
                    && requester.ID == entity.ID)
                    return true;
            }

            if (entity == null)
                return true;

            //Check Rights           
            if (!entity.CurrentUserHasRight(RightType.t_Read) && !entity.CurrentUserHasRight(RightType.t_ModifyObject))
                return false;
            // An entity is hidden if it or any ancestor is disabled.
            if (!entity.InheritedEnabled || !entity.Enabled)
                return false;

            //Show Entities
            return entity.Type == EntityType.World ||
                entity.Type == EntityType.CameraRoot ||
                entity.IsEqualOrSubtypeOf(EntityType.SimpleCamera);

        }

        protected override void SetModel(LightweightEntity userEntity, EntityTreeNodeViewModel parent, TreeLoadingLogic loadingLogic, TreeVisibilityLogic visibilityLogic)
        {
            base.SetModel(userEntity, parent, loadingLogic, visibilityLogic);
            // Expanded state is restored by name, but checked and selected state by ID.
            if (Base.Configuration.ConfigurationManager.Conf.ManualReferenceImageComparisonLastExpandedTree.Contains(userEntity.Name))
                IsExpanded = true;

            if (Base.Configuration.ConfigurationManager.Conf.ManualReferenceImageComparisonLastCheckedCameras.Contains(EntityModel.ID))
                SetIsChecked(true, true, true);
            else if (EntityModel.IsEqualOrSubtypeOf(EntityType.SimpleCamera))
                SetIsChecked(false, true, true);

            if (EntityModel.ID == Base.Configuration.ConfigurationManager.Conf.ManualReferenceImageComparisonLastSelectedCam)
                IsSelected = true;
        }

        private void SetIsChecked(bool? value, bool updateChildren, bool updateParent)
        {
            // Example: checking a folder with two cameras sets CheckThree to true, copies it into
            // IsChecked, calls SetIsChecked(true, true, false) on both cameras, then makes the
            // folder's parent re-verify. For null, IsChecked keeps its last value.
            if (CheckThree != value)
                CheckThree = value;
            if (CheckThree != null)
                IsChecked = (bool)CheckThree;
            // Children are skipped while the first child is an EntityTreeNodeFakeViewModel, and
            // when the value is mixed.
            if (updateChildren && CheckThree != null
                && Nodes.Count > 0
                && (Nodes.First() as EntityTreeNodeFakeViewModel) == null)
            {
                // Children are called with updateParent false, so each parent is verified once by
                // its own call rather than once per child.
                Nodes.ForEach(c => ((ManualReferenceImageComparisonTreeNodeViewModel)c).SetIsChecked(value, true, false));
            }
            if (updateParent && Parent != null)
            {
                ((ManualReferenceImageComparisonTreeNodeViewModel)Parent).VerifyCheckState();
            }
        }

        private void VerifyCheckState()
        {
            // With no children the state stays null, so the node becomes mixed.
            bool? state = null;
            for (var i = 0; i < Nodes.Count; ++i)
            {
                bool? current = ((ManualReferenceImageComparisonTreeNodeViewModel)Nodes[i]).CheckThree;
                // Example: children true, true, false give true, then null at the third and stop;
                // children all false give false.
                if (i == 0)
                {
                    state = current;
                }
                else if (state != current)
                {
                    state = null;
                    break;
                }
            }
            // updateChildren is false so a computed mixed or uniform state never overwrites the
            // children it was read from; the call still climbs to the parent.
            SetIsChecked(state, false, true);
        }
    }
}
