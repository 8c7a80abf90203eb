/*
 * Builds the video classifications layer under the system config mode name. The general page is
 * always added. The bandwidth optimization page is added only when the current license enables
 * bandwidth-optimized playback. Access uses the e-mail SMTP read, write and delete right types.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using SolneDor.Base;
using SolneDor.BusinessLogic;
using SolneDor.Controls.ViewModels.Configuration;
using SolneDor.TextResources;

namespace SolneDor.ConfigurationUI.ViewModels.System
{
    public class VideoClassificationsConfigLayerViewModel : ConfigLayerViewModel
    {
        private VideoClassificationsGeneralConfigPageViewModel _generalConfigPage;
        private VideoClassificationsBandwidthOptimizationConfigPageViewModel _bandwidthOptimizationConfigPage;

        protected override void CreateConfigPages()
        {
            // The license comes from the installation of LightweightEntity, which must be set
            // before the pages are created.
            var license = InstallationManager.GetInstance().GetInstallation(LightweightEntity.InstallationID).LicenseAgent.CurrentLicense;
            ConfigModeType = Resource1.ConfigLayersView_ConfigModeNameSystem;

            _generalConfigPage = new VideoClassificationsGeneralConfigPageViewModel();
            AddConfigPage(_generalConfigPage);

            if (license.EnableBandwithOptimizedPlayback)
            {
                // When the license does not enable it, this field stays null, so any use of the
                // bandwidth page must check for null first.
                _bandwidthOptimizationConfigPage = new VideoClassificationsBandwidthOptimizationConfigPageViewModel();
                AddConfigPage(_bandwidthOptimizationConfigPage);
            }
        }

        protected override Tuple<RightType, RightType, RightType> GetRightTypes()
        {
            return new Tuple<RightType, RightType, RightType>(RightType.EMailSmtpRead,
                RightType.EMailSmtpWrite, RightType.EMailSmtpDelete);
        }

      
    }
}
