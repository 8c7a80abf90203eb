/*
 * Defines the configuration layer for a transcoding engine, shown under the server configuration
 * mode with a single general page. The access rights that govern changing the configuration,
 * viewing it and viewing runtime data are those of the transcoding engine.
 */
namespace SolneDor.ConfigurationUI.ViewModels.Server
{
    using global::System;
    using Base;
    using BusinessLogic;
    using Controls.ViewModels.Configuration;
    using TextResources;

    public class TranscodingEngineConfigLayerViewModel : ConfigLayerViewModel
    {
        #region Member Variables

        private TranscodingEngineConfigPageViewModel _generalConfigPage;
        #endregion

        protected override void CreateConfigPages()
        {
            ConfigModeType = Resource1.ConfigLayersView_ConfigModeNameServer;

            _generalConfigPage = new TranscodingEngineConfigPageViewModel();
            AddConfigPage(_generalConfigPage);
        }
        /// <summary>
        /// The tuple gives the change-config, view-config and view-runtime rights, in the same
        /// order as the other layers.
        /// </summary>
        protected override Tuple<RightType,RightType,RightType> GetRightTypes()
        {
            return new Tuple<RightType, RightType, RightType>(RightType.CS_CHG_TRANSCODING_ENGINE_CONFIG,
                                                              RightType.CS_VIEW_TRANSCODING_ENGINE_CONFIG,
                                                              RightType.CS_VIEW_TRANSCODING_ENGINE_RUNTIME);
        }
    }
}
