/*
 * Node view model for a camera tree used in manual reference-image comparison. It adds a
 * three-state check (CheckThree), an accept or reject result (Accepted) and expand and collapse
 * callbacks that receive the node text. Both dependency properties marshal through the Dispatcher
 * when accessed off the owning thread. Checking a node pushes the value down to its loaded
 * children, then up through VerifyCheckState, which sets a parent to true or false when all its
 * children agree and to null otherwise. SetModel restores expansion, checks and selection from the
 * saved configuration. CheckVisibility shows the root's own entity plus enabled global-root, DVR
 * and external-software entities the user can read or execute.
 */
using SolneDor.BusinessLogic;
using SolneDor.Base;
using SolneDor.Base.Configuration;
using System;
using System.Linq;
using System.Windows.Input;
using System.Windows;

namespace SolneDor.Controls
{
    public class ManualReferenceImageComparisonTreeNodeViewModel : EntityTreeNodeViewModel
    {
        /// <summary>
        /// Both events are filled from the constructor arguments and passed on to every child
        /// created by CreateNewTreeNodeViewModel, so the whole tree reports to the same handlers.
        /// </summary>
        public event Action<string> Expanded;
        public event Action<string> Collapsed;

        public static readonly DependencyProperty AcceptedProperty =
                                                  DependencyProperty.Register("Accepted", typeof(bool?), typeof(ManualReferenceImageComparisonTreeNodeViewModel),
                                                  new UIPropertyMetadata(null));

        public bool? Accepted
        {
            get
            {
                // Off the owning thread, the getter calls itself through Dispatcher.Invoke and
                // blocks until the UI thread returns the value. The setter works the same way.
                if (!this.CheckAccess()) return (bool?)Dispatcher.Invoke(new Func<bool?>(() => { return Accepted; }));
                else return (bool?)GetValue(AcceptedProperty);
            }
            set
            {
                if (!this.CheckAccess()) { Dispatcher.Invoke(new Action(() => { Accepted = value; })); }
                else SetValue(AcceptedProperty, value);
            }
        }

        /// <summary>
        /// The default is false, not null, so a fresh node starts unchecked rather than mixed.
        /// </summary>
        public static readonly DependencyProperty CheckThreeProperty =
                                                  DependencyProperty.Register("CheckThree", typeof(bool?), typeof(ManualReferenceImageComparisonTreeNodeViewModel),
                                                  new UIPropertyMetadata(false, OnCheckThreeChanged));

        public bool? CheckThree
        {
            get
            {
                if (!this.CheckAccess()) return (bool?)Dispatcher.Invoke(new Func<bool?>(() => { return CheckThree; }));
                else return (bool?)GetValue(CheckThreeProperty);
            }
            set
            {
                if (!this.CheckAccess()) { Dispatcher.Invoke(new Action(() => { CheckThree = value; })); }
                else SetValue(CheckThreeProperty, value);
            }
        }

        private static void OnCheckThreeChanged(DependencyObject source, DependencyPropertyChangedEventArgs e)
        {
            ManualReferenceImageComparisonTreeNodeViewModel node = source as ManualReferenceImageComparisonTreeNodeViewModel;
            if (node != null)
            {
                // A non-null value loads the children first so that SetIsChecked can push the
                // value to them. A null (mixed) value is applied without loading.
                if (((bool?)e.NewValue).HasValue)
                    node.NodesInitialize();
                // SetIsChecked assigns the same value to CheckThree again. WPF raises no change
                // callback for an unchanged value, so this does not recurse.
                node.SetIsChecked(((bool?)e.NewValue), true, true);
            }
        }
        public ICommand OnMouseDownCommand { get; private set; }
        public CameraPositionReportObject CameraPositionReportObject { get; set; }
        public ManualReferenceImageComparisonTreeNodeViewModel(Action<string> expanded, Action<string> collapsed)
        {
            Expanded = expanded;
            Collapsed = collapsed;
            // A mouse down only ever checks the node; it never unchecks it.
            OnMouseDownCommand = new RelayCommand((param) => { this.OnMouseDown(); });
        }
        /// <summary>
        /// CameraPositionReportObject must be set before Accept or Reject is called, because both
        /// dereference it.
        /// </summary>
        public void Reject(bool noSignal, DateTime left, DateTime right)
        {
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
            // Mirrors IsChecked into CheckThree, so OnCheckThreeChanged propagates the change to
            // the children and the parent.
            CheckThree = IsChecked;
        }

        protected override void OnExpandedChanged()
        {
            base.OnExpandedChanged();

            if(IsExpanded)
            {
                if(Expanded != null)
                {
                    Expanded(this.Text);
                }

            }
            else
            {
                if (Collapsed != null)
                {
                    Collapsed(this.Text);
                }
            }
        }
        protected override void OnSelectedEntryChanged(bool newValue)
        {
            if (newValue == true)
            {
                // Only external-software entities stay selected; selecting any other node sets
                // IsSelected back to false.
                IsSelected = EntityModel.IsEqualOrSubtypeOf(EntityType.EXTERNAL_SOFTWARE_ID);
            }
        }

        protected override EntityTreeNodeViewModel CreateNewTreeNodeViewModel()
        {
            return new ManualReferenceImageComparisonTreeNodeViewModel(Expanded, Collapsed);
        }

        protected override bool CheckVisibility(EntityTreeNodeViewModel requester, LightweightEntity entity)
        {
            // A root requester always sees its own entity, regardless of rights or enabled flags.
            if (requester.Parent == null)
            {
                if (entity != null && requester.InstallationID.Equals(entity.InstallationID) && requester.ID == entity.ID)
                {
                    return true;
                }
            }
            if (entity == null) return true;
            if (!entity.CurrentUserHasRight(RightType.EXECUTE) && !entity.CurrentUserHasRight(RightType.READ)) return false;
            if (!entity.InheritedEnabled || !entity.Enabled) return false;
            if (entity.Type == EntityType.GLOBAL_ROOT_ID || entity.Type == EntityType.DVR_ID || entity.IsEqualOrSubtypeOf(EntityType.EXTERNAL_SOFTWARE_ID)) return true;
            return false;
        }

        protected override void SetModel(LightweightEntity userEntity, EntityTreeNodeViewModel parent, TreeLoadingLogic loadingLogic, TreeVisibilityLogic visibilityLogic)
        {
            base.SetModel(userEntity, parent, loadingLogic, visibilityLogic);

            // Expansion is restored by entity name, while checks and selection are restored by
            // EntityModel.ID. userEntity must therefore be non-null.
            if(ConfigurationManager.Conf.ManualReferenceImageComparisonLastExpandedTree.Contains(userEntity.Name))
            {
                this.IsExpanded = true;
            }

            if(ConfigurationManager.Conf.ManualReferenceImageComparisonLastCheckedCameras.Contains(EntityModel.ID))
            {
                SetIsChecked(true, true, true);
            }
            else if(EntityModel.IsEqualOrSubtypeOf(EntityType.EXTERNAL_SOFTWARE_ID))
            {
                SetIsChecked(false, true, true);
            }

            if(EntityModel.ID == ConfigurationManager.Conf.ManualReferenceImageComparisonLastSelectedCam)
            {
                this.IsSelected = true;
            }
        }

        /// <summary>
        /// Example: checking a node with two loaded camera children sets CheckThree and IsChecked
        /// to true on the node, sets both children true without letting them update their parent,
        /// and then re-verifies this node's parent.
        /// </summary>
        private void SetIsChecked(bool? value, bool updateChildren, bool updateParent)
        {
            CheckThree = value;
            if (CheckThree.HasValue)
                IsChecked = CheckThree.Value;
            if (updateChildren)
            {
                if (CheckThree.HasValue && Nodes.Count > 0)
                {
                    if (!(Nodes.First() is EntityTreeNodeFakeViewModel)) //This is needed to avoid FakeNodes for this node that cause NullRefException because their parent is not initialized
                    {
                        // Children get updateParent false, so the parent is not re-verified once
                        // per child; the caller's own parent update covers it.
                        Nodes.ForEach(c => ((ManualReferenceImageComparisonTreeNodeViewModel)c).SetIsChecked(value, true, false));
                    }
                }
            }
            if (updateParent && Parent != null)
                ((ManualReferenceImageComparisonTreeNodeViewModel)Parent).VerifyCheckState();
        }

        private void VerifyCheckState()
        {
            // Example: if the children are true, true, false, mixed starts as true, stays true at
            // the second child, and becomes null at the third, which ends the loop. A null result
            // leaves the parent's IsChecked unchanged. With no children, mixed stays null.
            bool? mixed = null;
            for (int i = 0; i < Nodes.Count; ++i)
            {
                bool? cur = ((ManualReferenceImageComparisonTreeNodeViewModel)Nodes[i]).CheckThree;
                if (i == 0)
                {
                    mixed = cur;
                }
                else if (mixed != cur)
                {
                    mixed = null;
                    break;
                }
            }
            // updateChildren is false so the derived value does not overwrite the children.
            // updateParent is true so the check carries on up to the root.
            SetIsChecked(mixed, false, true);
        }
    }
}
