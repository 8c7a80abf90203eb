/*
 * Builds the configuration layer for the OPC manager. It has a single general page, uses the
 * server config mode name and the manager read, write and delete rights, and saves only the
 * entity's name.
 */
using System;
using SolneDor.Base;
using SolneDor.BusinessLogic;
using SolneDor.BusinessLogic.HeavyweightEntities;
using SolneDor.Controls.ViewModels.Configuration;
using SolneDor.TextResources;

namespace SolneDor.ConfigurationUI.ViewModels.Server
{
    public class OPCManagerConfigLayerViewModel : ConfigLayerViewModel
    {
        #region private members
        private OPCManagerGeneralConfigPageViewModel _generalConfigPage;
        #endregion

        #region creating of config pages
        protected override void CreateConfigPages()
        {
            ConfigModeType = Resource1.ConfigLayersView_ConfigModeNameServer;
            _generalConfigPage = new OPCManagerGeneralConfigPageViewModel();
            AddConfigPage(_generalConfigPage);
        }

        protected override Tuple<RightType, RightType, RightType> GetRightTypes()
        {
            return new Tuple<RightType, RightType, RightType>(RightType.VsmMngrRead, RightType.VsmMngrWrite, RightType.VsmMngrDelete);
        }
        #endregion

        /// <summary>
        /// Saving calls SetName with the layer entity's ID and the Name of
        /// HeavyweightEntityProperty, and returns that call's Error without calling the base save.
        /// </summary>
        protected override Error SaveConfiguration()
        {
            return EntityAgent.SetName(LightweightEntity.ID, HeavyweightEntityProperty.Name);
        }
    }
}
