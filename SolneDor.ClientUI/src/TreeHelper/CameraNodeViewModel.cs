/*
 * View model for a camera leaf in the comparison tree, wrapping a LightweightEntity. Its compare
 * mark, when set publicly, asks the parent to recompute its own mark. Its accepted and rejected
 * flags exclude each other. HasError is derived from the entity's status values and re-announced
 * whenever the entity reports a Status or InheritedStatus change. Selecting the camera expands its
 * parent folder.
 */
using SolneDor.Base;
using SolneDor.BusinessLogic;
using SolneDor.ImageResources;

namespace SolneDor.ClientUI.TreeHelper
{
    public class CameraNodeViewModel : BaseNodeViewModel, ISelectable
    {
        #region Properties
        /// <summary>
        /// Starts true; the tree model clears it on the first accept or reject, so each camera
        /// counts once toward the processed total.
        /// </summary>
        public bool IsFirstTimeComparison { get; set; }
        private readonly LightweightEntity _entityProperty;
        public LightweightEntity Entity
        {
            get
            {
                return _entityProperty;
            }
        }
        private bool? _isMarkedToCompareProperty;

        public override bool? IsMarkedToCompare
        {
            get
            {
                return _isMarkedToCompareProperty;
            }

            set
            {
                // Only when SetProperty returns true is the parent asked to recompute: it receives
                // null, which makes it derive true, false or partial from all its children.
                if (SetProperty(ref _isMarkedToCompareProperty, value))
                {
                    Parent.IsMarkedToCompare = null;
                }
            }
        }

        public override bool? IsExpanded
        {
            get
            {
                return IsExpandedWithoutChecks;
            }

            // A camera cannot be collapsed. False is ignored, and true or null both reach the base
            // setter as true, so unlike a null on a folder, the parent is not expanded.
            set
            {
                if (value == false)
                {
                    return;
                }

                base.IsExpanded = true;
            }
        }

        public bool HasError
        {
            get
            {
                // A negative value in either the entity's own status or its inherited status
                // counts as an error.
                return (Entity.InheritedStatus < 0) || Entity.Status < 0;
            }
        }

        private bool _isAcceptedProperty;

        public bool IsAccepted
        {
            get { return _isAcceptedProperty; }
            set
            {
                // Accepting clears a set rejection and raises IsRejected for it; IsRejected does
                // the reverse, so at most one of the two is true.
                if (SetProperty(ref _isAcceptedProperty, value) && value && _isRejectedProperty)
                {
                    SetProperty(ref _isRejectedProperty, false, "IsRejected");
                }
            }
        }

        private bool _isRejectedProperty;

        public bool IsRejected
        {
            get { return _isRejectedProperty; }
            set
            {
                if (SetProperty(ref _isRejectedProperty, value) && value && _isAcceptedProperty)
                {
                    SetProperty(ref _isAcceptedProperty, false, "IsAccepted");
                }
            }
        }

        #endregion Properties

        public CameraNodeViewModel(long id, string name, EntityType nodeType, long parentId, ImageIdentifier image, LightweightEntity entity)
            : base(id, name, nodeType, parentId, image)
        {
            _entityProperty = entity;
            // Set through the field so no change event fires and no parent is touched during
            // construction, when Parent is still unset.
            _isMarkedToCompareProperty = false;

            IsFirstTimeComparison = true;

            // Forwards entity status changes to HasError bindings through OnStatusChanged.
            Entity.PropertyChanged += OnStatusChanged;
        }

        #region Event handlers

        private bool _isSelectedProperty;

        public override bool IsSelected
        {
            get
            {
                return _isSelectedProperty;
            }

            set
            {
                // Selecting (not deselecting) sets the parent folder's IsExpanded to null, which
                // expands that folder and its own parent so the camera becomes visible.
                if (SetProperty(ref _isSelectedProperty, value) && value)
                {
                    ((PathNodeViewModel)Parent).IsExpanded = null;
                }
            }
        }

        private void OnStatusChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "Status" || e.PropertyName == "InheritedStatus")
            {
                OnPropertyChanged("HasError");
            }
        }

        #endregion

        public override void SetMarkInternally(bool value)
        {
            // Used when a parent cascades its mark downward. The value and change event are set,
            // but the parent is not asked to recompute, so the cascade does not bounce back up.
            SetProperty(ref _isMarkedToCompareProperty, value, "IsMarkedToCompare");
        }
    }
}
