/*
 * Builds the video-classification configuration layer, guarded by the system-configuration rights.
 * The general page is always added. The bandwidth-optimization page is created and added only when
 * the installation's current license enables bandwidth-optimized playback.
 */
using SolneDor.Base;
using SolneDor.Base.Configuration;
using SolneDor.BusinessLogic;
using SolneDor.BusinessLogic.HeavyweightEntities.Configuration;
using SolneDor.ConfigurationUI.ViewModels;
using SolneDor.Controls;
using SolneDor.TextResources;
using System;

namespace SolneDor.ConfigurationUI
{
    /// <summary>
    /// ConfigurationViewModel for VideoClassification settings.
    /// </summary>
    public class VideoClassificationsConfigLayerViewModel : ConfigLayerViewModel
    {
        #region Member
        private VideoClassificationsGeneralConfigPageViewModel _generalConfigPage;
        /// <summary>
        /// Null unless the current license enables bandwidth-optimized playback, as decided in
        /// CreateConfigPages.
        /// </summary>
        private VideoClassificationsBandwidthOptimizationConfigPageViewModel _bandwidthOptimizationConfigPage;
        #endregion

        #region ConfigSectionViewModel implementation
        /// <summary>
        /// Implementation of the abstract method to create the configs pages required for the ConfigLayer
        /// </summary>        
        protected override void CreateConfigPages()
        {
            // The license is read once, when the pages are created, from the installation
            // identified by the entity's InstallationID.
            License license = InstallationManager.GetInstance().GetInstallation(LightweightEntity.InstallationID).LicenseAgent.CurrentLicense;

            // always set the mode here!
            ConfigModeType = Resource1.ConfigLayersView_ConfigModeNameSystem;

            // now create the config pages
            _generalConfigPage = new VideoClassificationsGeneralConfigPageViewModel();
            AddConfigPage(_generalConfigPage);

            // Without the license flag, _bandwidthOptimizationConfigPage stays null and the layer
            // shows only the general page.
            if (license.EnableBandwithOptimizedPlayback)
            {
                _bandwidthOptimizationConfigPage = new VideoClassificationsBandwidthOptimizationConfigPageViewModel();
                AddConfigPage(_bandwidthOptimizationConfigPage);
            }
        }

        /// <summary>
        /// Viewing, editing and deleting this layer need the system-configuration view, edit and
        /// delete rights, in that order.
        /// </summary>
        protected override Tuple<RightType, RightType, RightType> GetRightTypes()
        {
            return new Tuple<RightType, RightType, RightType>(
                RightType.ViewSystemConfiguration,
                RightType.EditSystemConfiguration,
                RightType.DeleteSystemConfiguration);
        }
        #endregion
    }
}
