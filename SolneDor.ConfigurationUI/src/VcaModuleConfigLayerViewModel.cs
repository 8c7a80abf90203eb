/*
 * Config layer for a VCA module: it creates one general page, labels itself with the server config
 * mode name and is governed by the LPR module visibility, read and edit rights.
 */
using SolneDor.Base;
using SolneDor.BusinessLogic.HeavyweightEntities;
using SolneDor.Controls;
using SolneDor.TextResources;
using System;

namespace SolneDor.ConfigurationUI
{
    /// <summary>
    /// ConfigLayerViewModel for configuring VCA module properties
    /// </summary>
    public class VcaModuleConfigLayerViewModel : ConfigLayerViewModel
    {
        #region Protected Methods

        /// <summary>
        /// Creates the ConfigPages with the config layer
        /// </summary>
        protected override void CreateConfigPages()
        {
            ConfigModeType = Resource1.ConfigLayersView_ConfigModeNameServer;

            // The page is held only through AddConfigPage, not in a field of this layer.
            var generalConfigPage = new VcaModuleConfigPageViewModel();
            AddConfigPage(generalConfigPage);
        }

        protected override Tuple<RightType, RightType, RightType> GetRightTypes()
        {
            return new Tuple<RightType, RightType, RightType>(RightType.VisibilityLPRModules, RightType.ReadLPRModule, RightType.EditLPRModule);
        }

        #endregion Protected Methods
    }
}
