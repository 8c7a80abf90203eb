/*
 * Sets up a configuration layer with one LPR module page under the server mode label, reuses the
 * global LPR settings rights, and lets outside code remove a page through ConfigPageDeleted.
 */
using System;
using SolneDor.Base;
using SolneDor.Controls.ViewModels.Configuration;
using SolneDor.TextResources;

namespace SolneDor.ConfigurationUI.ViewModels.LPR
{
    public class LPRModuleConfigLayerViewModel : ConfigLayerViewModel
    {
        LPRModuleConfigPageViewModel _configPage;

        /// <summary>
        /// Only removes the page from the layer; _configPage keeps its reference.
        /// </summary>
        public void ConfigPageDeleted(ConfigPageViewModel page)
        {
            RemoveConfigPage(page);
        }

        protected override void CreateConfigPages()
        {
            ConfigModeType = Resource1.ConfigLayersView_ConfigModeNameServer;
            _configPage = new LPRModuleConfigPageViewModel();
            AddConfigPage(_configPage);
        }

        protected override Tuple<RightType, RightType, RightType> GetRightTypes()
        {
            return new Tuple<RightType, RightType, RightType>(
                RightType.LPRGlobalSettingsConfigView,
                RightType.LPRGlobalSettingsUpdate,
                RightType.LPRGlobalSettingsDelete);
        }
    }
}
