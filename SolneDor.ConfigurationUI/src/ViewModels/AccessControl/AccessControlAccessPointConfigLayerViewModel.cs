/*
 * Sets up the configuration layer for an access point: one general page that is handed this layer,
 * guarded by the access control set, read and delete rights.
 */
using SolneDor.Base;
using SolneDor.BusinessLogic.HeavyweightEntities;
using SolneDor.Controls.ViewModels.Configuration;
using SolneDor.TextResources;
using System;

namespace SolneDor.ConfigurationUI.ViewModels.AccessControl
{
    public class AccessControlAccessPointConfigLayerViewModel : ConfigLayerViewModel
    {
        protected override void CreateConfigPages()
        {
            ConfigModeType = Resource1.ConfigLayersView_ConfigModeNameServer;
            var config_page_general = new AccessControlAccessPointGeneralConfigPageViewModel() { ConfigLayerViewModel = this };           
            AddConfigPage(config_page_general);
        }

        /// <summary>
        /// The tuple order is set, read, delete, the same order the ATS layer uses.
        /// </summary>
        protected override Tuple<RightType, RightType, RightType> GetRightTypes()
        {
            return new Tuple<RightType, RightType, RightType>(RightType.SetAccessControlConfig, RightType.ReadAccessControlConfig, RightType.DeleteAccessControlConfig);
        }
    }
}
