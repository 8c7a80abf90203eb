/*
 * Serves as the base for the device management pages, giving each page the camera management and
 * multimedia database entities loaded by its layer.
 */
using SolneDor.Base;
using SolneDor.BusinessLogic;
using SolneDor.BusinessLogic.HeavyweightEntities;
using SolneDor.Controls.ViewModels.Configuration;

namespace SolneDor.ConfigurationUI
{
    /// <summary>
    /// Contains the data for a specified Page of a <see cref="DeviceManagementConfigLayerViewModel" />
    /// </summary>
    public class DeviceManagementConfigPageViewModel : HostInfoConfigPageViewModel
    {
        /// <summary>
        /// Each of these getters casts ConfigLayerViewModel, so a page hosted in any other layer
        /// type throws InvalidCastException. The multimedia database values are null when the layer
        /// found no database.
        /// </summary>
        public LightweightEntity CMLightweightEntity
        {
            get
            {
                return ((DeviceManagementConfigLayerViewModel)ConfigLayerViewModel).CMLightweightEntity;
            }
        }

        public CameraManagement CMHeavyweightEntity
        {
            get
            {
                return ((DeviceManagementConfigLayerViewModel)ConfigLayerViewModel).CMHeavyweightEntity;
            }
        }

        public LightweightEntity MDBLightweightEntity
        {
            get
            {
                return ((DeviceManagementConfigLayerViewModel)ConfigLayerViewModel).MDBLightweightEntity;
            }
        }

        public virtual MultimediaDatabase MDBHeavyweightEntity
        {
            get
            {
                return ((DeviceManagementConfigLayerViewModel)ConfigLayerViewModel).MDBHeavyweightEntity;
            }
        }

        public DeviceManagementConfigPageViewModel()
            : base()
        {
            this.ShouldLocate = false;
        }
    }
}
