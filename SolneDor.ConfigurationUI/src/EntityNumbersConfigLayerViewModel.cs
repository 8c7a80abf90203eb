using SolneDor.Base;
using SolneDor.Controls;
using SolneDor.Controls.ViewModels.Configuration;
using System;

namespace SolneDor.ConfigurationUI
{
    /// <summary>
    /// Configuration mode that groups the system's entity count pages.
    /// </summary>
    public class EntityNumbersConfigLayerViewModel : ConfigLayerViewModel
    {
        private EntityNumbersVideoSourcesConfigPageViewModel _videoSourcesConfigPage;
        private EntityNumbersLayersConfigPageViewModel _layersConfigPage;
        private EntityNumbersClientsConfigPageViewModel _clientsConfigPage;
        private EntityNumbersTilesConfigPageViewModel _tilesConfigPage;
        private EntityNumbersMapsConfigPageViewModel _mapsConfigPage;
        private EntityNumbersWebpagesConfigPageViewModel _webpagesConfigPage;

        /// <summary>
        /// Creates all necessary config pages for this configmode.
        /// </summary>
        protected override void CreateConfigPages()
        {
            //This defines which name this config mode should have in the list of all
            //available config modes
            ConfigModeType = TextResources.Resource1.ConfigLayersView_ConfigModeNameSystem;

            //Create viewmodels for the views which will be loaded in the layerview
            _videoSourcesConfigPage = new EntityNumbersVideoSourcesConfigPageViewModel();
            AddConfigPage(_videoSourcesConfigPage);

            _layersConfigPage = new EntityNumbersLayersConfigPageViewModel();
            AddConfigPage(_layersConfigPage);

            _clientsConfigPage = new EntityNumbersClientsConfigPageViewModel();
            AddConfigPage(_clientsConfigPage);

            _tilesConfigPage = new EntityNumbersTilesConfigPageViewModel();
            AddConfigPage(_tilesConfigPage);

            _mapsConfigPage = new EntityNumbersMapsConfigPageViewModel();
            AddConfigPage(_mapsConfigPage);

            _webpagesConfigPage = new EntityNumbersWebpagesConfigPageViewModel();
            AddConfigPage(_webpagesConfigPage);
        }

        /// <summary>
        /// Provides the tuple of create, edit and delete rights for this config mode.
        /// </summary>
        /// <returns>A tuple of the rights for the config mode</returns>
        protected override Tuple<Base.RightType, Base.RightType, Base.RightType> GetRightTypes()
        {
            return new Tuple<Base.RightType, Base.RightType, Base.RightType> (Base.RightType.EntityNumberCreateView, Base.RightType.EntityNumberEditView, Base.RightType.EntityNumberDeleteView);
        }
    }
}
