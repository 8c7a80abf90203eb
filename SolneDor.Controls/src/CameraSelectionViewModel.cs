/*
 * Offers a camera picker for one installation, listing every video source in a branch and its
 * sub-branches. The first camera is preselected, and the OK button is enabled only when at least
 * one camera exists. SelectLayer lets callers move the selection to a specific entity.
 */
using System.Windows;
using SolneDor.BusinessLogic;
using SolneDor.BusinessLogic.HeavyweightEntities;
using System;
using System.Collections.Generic;
using SolneDor.Controls.ViewModels;
using SolneDor.Base;
using SolneDor.Controls.ViewModels.ListViewModels;

namespace SolneDor.Controls
{
    public class CameraSelectionViewModel : DependencyObject
    {
        #region DependencyProperties

        /// <summary>
        /// Dependency property, so a view binding to the OK button's enabled state is notified when
        /// it changes.
        /// </summary>
        public static readonly DependencyProperty EnableOKButtonProperty=
            DependencyProperty.Register("EnableOKButton", typeof(bool), typeof(CameraSelectionViewModel));

        public bool EnableOKButton
        {
            get
            {
                return (bool) GetValue(EnableOKButtonProperty);
            }
            set
            {
                SetValue(EnableOKButtonProperty, value);
            }
        }
        #endregion

        public EntitySelectionListViewModel AvailableCameras { get; private set; }

        public void OnCameraSelectionChanged()
        {

        }

        /// <summary>
        /// Selects the first element matching both the entity ID and the installation. If nothing
        /// matches, the current selection stays as it is.
        /// </summary>
        public void SelectLayer(long entityID, Guid installationID)
        {
            foreach (EntitySelectionViewModel viewmodel in AvailableCameras.Elements)
            {
                if (viewmodel.ID == entityID && viewmodel.InstallationID == installationID)
                {
                    AvailableCameras.SelectedEntry = viewmodel;
                    break;
                }
            }
        }

        /// <summary>
        /// The list is restricted to the VideoSource entity type. An empty result leaves the
        /// selection unset and disables OK.
        /// </summary>
        public CameraSelectionViewModel(Guid installationID, long branchID)
        {
            AvailableCameras = new EntitySelectionListViewModel(
                InstallationManager.GetInstance().GetInstallation(installationID).EntityAgent,
                branchID, EntitySelectionBranches.IncludeSubBranches, new List<EntityType>
                {
                    EntityType.VideoSource
                }, p => false, p => true, false, OnCameraSelectionChanged,false);
            if (AvailableCameras.Elements.Count > 0)
            {
                AvailableCameras.SelectedEntry = AvailableCameras.Elements[0];
                EnableOKButton = true;
            }
            else
            {
                EnableOKButton = false;
            }
        }
    }
}
