/*
 * Builds the configuration layer for a core service entity under the server config mode name. It
 * reads the current license of the entity's installation and always adds the general page. It adds
 * the flat-file logging page only when that license enables flat-file logging. Access to the layer
 * uses the manager read, write and delete right types.
 */
using System;
using SolneDor.Base;
using SolneDor.Controls.ViewModels.Configuration;
using SolneDor.TextResources;
using SolneDor.BusinessLogic;

namespace SolneDor.ConfigurationUI.ViewModels.Server
{
    public class CoreServiceConfigLayerViewModel : ConfigLayerViewModel
    {
        #region private members
        private CoreServiceGeneralConfigPageViewModel _generalConfigPage;
        private CoreServiceFlatFileLoggingConfigPageViewModel _flatFileLoggingConfigPage;
        #endregion

        #region creating of config pages
        protected override void CreateConfigPages()
        {
            // The license is looked up through the installation of LightweightEntity, so that
            // entity must already be set when the layer creates its pages.
            var license = InstallationManager.GetInstance().GetInstallation(LightweightEntity.InstallationID)
                .LicenseAgent.CurrentLicense;
            ConfigModeType = Resource1.ConfigLayersView_ConfigModeNameServer;
            _generalConfigPage = new CoreServiceGeneralConfigPageViewModel();
            AddConfigPage(_generalConfigPage);

            // The flat-file page object is created even when the license keeps it off the layer,
            // so this field is not null after page creation.
            _flatFileLoggingConfigPage = new CoreServiceFlatFileLoggingConfigPageViewModel();
            if (license.EnableFlatFileLogging)
            {
                AddConfigPage(_flatFileLoggingConfigPage);
            }
        }

        protected override Tuple<RightType, RightType, RightType> GetRightTypes()
        {
            return new Tuple<RightType, RightType, RightType>(RightType.VsmMngrRead, RightType.VsmMngrWrite, RightType.VsmMngrDelete);
        }
        #endregion
    }
}
