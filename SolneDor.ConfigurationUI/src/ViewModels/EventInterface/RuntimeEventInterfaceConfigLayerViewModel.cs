/*
 * Configuration layer for a runtime event interface, labelled with the server config-mode name and
 * holding one general page. GetRightTypes supplies the rights for the layer in read, write,
 * execute order.
 */
using SolneDor.Base;
using SolneDor.BusinessLogic;
using SolneDor.Controls.ViewModels.Configuration;
using SolneDor.TextResources;
using System;


namespace SolneDor.ConfigurationUI.ViewModels.EventInterface
{
    public class RuntimeEventInterfaceConfigLayerViewModel : ConfigLayerViewModel
    {
        public RuntimeEventInterfaceConfigLayerViewModel() : base(null)
        {
        }

        protected override void CreateConfigPages()
        {
            ConfigModeType = Resource1.ConfigLayersView_ConfigModeNameServer;
            

            // The page gets its back reference to this layer before it is added.
            var generalConfigPVM = new RuntimeEventInterfaceGeneralConfigPageViewModel
            {
                ConfigLayerViewModel = this
            };
            AddConfigPage(generalConfigPVM);
        }

        protected override Tuple<RightType, RightType, RightType> GetRightTypes()
        {
            return new Tuple<RightType, RightType, RightType>(
                RightType.VMS_CLIENT_CONFIG_Read_EventInterfaceRuntime,
                RightType.VMS_CLIENT_CONFIG_Write_EventInterfaceRuntime,
                RightType.VMS_CLIENT_CONFIG_Execute_EventInterfaceRuntime);
        }
    }
}
