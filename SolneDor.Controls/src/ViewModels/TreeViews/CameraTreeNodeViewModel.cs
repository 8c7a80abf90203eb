/*
 * Tree node for picking cameras that builds child nodes of its own type, always loads with
 * TreeLoadingLogic.All whatever logic is passed in, and makes every node checkable. Panoramic
 * camera entities are hidden, and the two mapping-list containers are shown on the View right
 * alone. Any other entity is shown only if it is enabled, is a camera or camera subtype, and the
 * user may view it. NullableIsChecked copies IsChecked after each checked change and raises its
 * own change notification.
 */
using System;
using SolneDor.BusinessLogic;
using SolneDor.ImageResources;
using SolneDor.Base;
using SolneDor.Controls;

namespace SolneDor.Controls.ViewModels.TreeViews
{
    public class CameraTreeNodeViewModel : EntityTreeNodeViewModel
    {
        #region Abstract Members


        protected override EntityTreeNodeViewModel CreateNewTreeNodeViewModel()
        {
            return new CameraTreeNodeViewModel();
        }

        protected override bool CheckVisibility(EntityTreeNodeViewModel requester, LightweightEntity entity)
        {
            if (entity == null)
                return false;

            if (entity.Type == EntityType.PanoramicCameras)
                return false;

            if((entity.Type == EntityType.MappingListMobileCameras) || (entity.Type == EntityType.MappingListOnScreenCameraContainers))
                return entity.CurrentUserHasRight(RightType.View);

            // The enabled check comes after the mapping-list case, so those containers stay
            // visible even when InheritedEnabled is false.
            if (!entity.InheritedEnabled)
                return false;
            return entity.IsEqualOrSubtypeOf(EntityType.Camera) && entity.CurrentUserHasRight(RightType.View);
        }

        protected override void UpdateCheckable()
        {
            IsCheckable = true;
        }

        protected override void SetModel(LightweightEntity userEntity, EntityTreeNodeViewModel parent, TreeLoadingLogic loadingLogic, TreeVisibilityLogic visibilityLogic)
        {
            base.SetModel(userEntity, parent, TreeLoadingLogic.All, visibilityLogic);
        }
        #endregion

        private bool? _nullableIsChecked = false;
        public bool? NullableIsChecked
        {
            get => _nullableIsChecked;
            set
            {
                _nullableIsChecked = value;
                RaisePropertyChanged(nameof(NullableIsChecked));
            }
        }

        protected override void OnCheckedChanged()
        {
            base.OnCheckedChanged();
            NullableIsChecked = IsChecked;
        }
    }
}
