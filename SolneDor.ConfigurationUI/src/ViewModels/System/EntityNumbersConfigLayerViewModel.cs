/*
 * Builds the layer for entity numbers, made of six pages: video sources, layers, clients, tiles,
 * maps and web pages. Each page is created, kept in its own field and added in that order under
 * the system config mode name. Access uses the e-mail SMTP read, write and delete right types.
 */
using System;
using SolneDor.Base;
using SolneDor.BusinessLogic;
using SolneDor.Controls.ViewModels.Configuration;
using SolneDor.TextResources;

namespace SolneDor.ConfigurationUI.ViewModels.System
{
    public class EntityNumbersConfigLayerViewModel : ConfigLayerViewModel
    {
        #region private members
        private EntityNumbersVideoSourcesConfigPageViewModel _videoSourcesConfigPage;
        private EntityNumbersLayersConfigPageViewModel _layersConfigPage;
        private EntityNumbersClientsConfigPageViewModel _clientsConfigPage;
        private EntityNumbersTilesConfigPageViewModel _tilesConfigPage;
        private EntityNumbersMapsConfigPageViewModel _mapsConfigPage;
        private EntityNumbersWebpagesConfigPageViewModel _webpagesConfigPage;
        #endregion

        #region creating of config pages
        /// <summary>
        /// No license or other condition is checked here, so all six pages are always added and
        /// every field is set after this method runs.
        /// </summary>
        protected override void CreateConfigPages()
        {
            ConfigModeType = Resource1.ConfigLayersView_ConfigModeNameSystem;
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
        /// The rights are the SMTP triple, given as read, write and delete.
        /// </summary>
        protected override Tuple<RightType, RightType, RightType> GetRightTypes()
        {
            return new Tuple<RightType, RightType, RightType>(RightType.EMailSmtpRead, RightType.EMailSmtpWrite, RightType.EMailSmtpDelete);
        }

        #endregion
    }
}
