/*
 * Builds the configuration layer for a VCA API module. It sets the layer's mode name to the server
 * mode and adds one VcaApiModuleConfigPageViewModel that points back to this layer. GetRightTypes
 * returns the three VCA API module runtime rights as a tuple.
 */
using System;
using SolneDor.Base;
using SolneDor.Controls.ViewModels.Configuration;
using SolneDor.TextResources;

namespace SolneDor.ConfigurationUI.ViewModels.Analytics
{
    public class VcaApiModuleConfigLayerViewModel : ConfigLayerViewModel
    {
        /// <summary>
        /// Creates the config pages for the module config layer
        /// </summary>
        protected override void CreateConfigPages()
        {
            ConfigModeType = Resource1.ConfigLayersView_ConfigModeNameServer;

            var configurationPageVM = new VcaApiModuleConfigPageViewModel { ConfigLayerViewModel = this };
            AddConfigPage(configurationPageVM);
        }

        protected override Tuple<RightType, RightType, RightType> GetRightTypes()
        {
            return new Tuple<RightType, RightType, RightType>(RightType.VcaApiModuleRuntime, RightType.VcaApiModuleRuntimeChannels, RightType.VcaApiModuleRuntimeModules);
        }
    }
}
