/*
 * Configuration layer for a VCA API module: it sets the server mode label, adds a single module
 * page linked back to this layer, and supplies the module's view, create and delete rights.
 */
using System;
using SolneDor.Controls;
using SolneDor.TextResources;
using SolneDor.Base;
namespace SolneDor.ConfigurationUI
{
    public class VcaApiModuleConfigLayerViewModel : ConfigLayerViewModel
    {
        protected override void CreateConfigPages()
        {
            ConfigModeType = Resource1.ConfigLayersView_ConfigModeNameServer;
            var configPage = new VcaApiModuleConfigPageViewModel();
            configPage.ConfigLayerViewModel = this;
            AddConfigPage(configPage);
        }

        protected override Tuple<RightType, RightType, RightType> GetRightTypes()
        {
            return new Tuple<RightType, RightType, RightType>(RightType.VcaApiModuleView, RightType.VcaApiModuleCreate, RightType.VcaApiModuleDelete);
        }
    }
}
