/*
 * Builds the configuration layer for the gateway service. It has a single general page, is
 * labelled with the server config mode name, and is guarded by the manager read, write and delete
 * right types.
 */
using System;
using SolneDor.Base;
using SolneDor.Controls.ViewModels.Configuration;
using SolneDor.TextResources;

namespace SolneDor.ConfigurationUI.ViewModels.Server
{
    public class GatewayServiceConfigLayerViewModel : ConfigLayerViewModel
    {
        #region private members
        private GatewayServiceConfigPageViewModel _generalConfigPage;
        #endregion

        #region creating of config pages
        protected override void CreateConfigPages()
        {
            ConfigModeType = Resource1.ConfigLayersView_ConfigModeNameServer;
            _generalConfigPage = new GatewayServiceConfigPageViewModel();
            AddConfigPage(_generalConfigPage);
        }

        protected override Tuple<RightType, RightType, RightType> GetRightTypes()
        {
            // The tuple holds the read, write and delete rights in that order.
            return new Tuple<RightType, RightType, RightType>(RightType.VsmMngrRead, RightType.VsmMngrWrite, RightType.VsmMngrDelete);
        }
        #endregion
    }
}
