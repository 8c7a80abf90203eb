/*
 * Sets up the webpage configuration layer with a single general page, which is created and
 * registered through AddConfigPage. It also names the three webpage rights for the layer.
 */
using SolneDor.Base;
using SolneDor.Controls.ViewModels.Configuration;
using SolneDor.TextResources;
using System;

namespace SolneDor.ConfigurationUI.ViewModels.Webpage
{
    /// <summary>
    /// Config layer viewmodel for webpage buttons <see cref="ConfigLayerViewModel"/>.
    /// </summary>
    public class WebpageConfigLayerViewModel : ConfigLayerViewModel
    {
        private WebpageConfigPageViewModel _generalConfigPage;

        public WebpageConfigLayerViewModel() : base(null)
        {
        }

        /// <inheritdoc />
        protected override void CreateConfigPages()
        {
            // Unlike the button layer, this mode name is fixed and has no alternative label.
            ConfigModeType = Resource1.ConfigLayersView_ConfigModeNameWebsites;

            CreateGeneralConfigTab(ref _generalConfigPage);
        }

        private void CreateGeneralConfigTab(ref WebpageConfigPageViewModel configPage)
        {
            // The field passed by ref receives this instance.
            configPage = new WebpageConfigPageViewModel();
            AddConfigPage(configPage);
        }

        /// <inheritdoc />
        protected override Tuple<RightType, RightType, RightType> GetRightTypes()
        {
            // The rights are ordered basic, expert, admin, following the same pattern as the
            // button layer.
            return new Tuple<RightType, RightType, RightType>(RightType.Webpages, RightType.WebpagesExpert,
                RightType.WebpagesAdmin);
        }
    }
}
