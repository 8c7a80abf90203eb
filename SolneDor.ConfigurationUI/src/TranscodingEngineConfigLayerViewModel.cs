/*
 * Config layer for a transcoding engine: it holds one general page, labels itself with the server
 * config mode name and names the rights that govern it through GetRightTypes.
 */
using System;
using SolneDor.Controls;
using SolneDor.Base;
using SolneDor.TextResources;

namespace SolneDor.ConfigurationUI
{
    /// <summary>
    /// ConfigLayerViewModel for configuring transcoding engine properties
    /// </summary>
    public class TranscodingEngineConfigLayerViewModel : ConfigLayerViewModel
    {
        #region Private Fields

        TranscodingEngineConfigPageViewModel _generalConfigPage;

        #endregion Private Fields

        #region Protected Methods

        /// <summary>
        /// Creates the ConfigPages with the config layer
        /// </summary>
        protected override void CreateConfigPages()
        {
            ConfigModeType = Resource1.ConfigLayersView_ConfigModeNameServer;

            _generalConfigPage = new TranscodingEngineConfigPageViewModel();
            AddConfigPage(_generalConfigPage);
        }

        protected override Tuple<RightType, RightType, RightType> GetRightTypes()
        {
            // The three rights are given in the order visibility, read, edit, and here they are
            // the LPR module rights.
            return new Tuple<RightType, RightType, RightType>(RightType.VisibilityLPRModules, RightType.ReadLPRModule, RightType.EditLPRModule);
        }

        #endregion Protected Methods
    }
}
