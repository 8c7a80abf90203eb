/*
 * Sets up a configuration layer that holds one global LPR settings page. CreateConfigPages builds
 * and registers the page and sets the server mode label, SaveConfiguration hands saving to that
 * page, and GetRightTypes gives the view, update and delete rights.
 */
using System;
using SolneDor.Base;
using SolneDor.Controls.ViewModels.Configuration;
using SolneDor.TextResources;

namespace SolneDor.ConfigurationUI.ViewModels.LPR
{
    public class LPRGlobalSettingsConfigLayerViewModel : ConfigLayerViewModel
    {
        LPRGlobalSettingsConfigPageViewModel _pageViewModel;

        /// <summary>
        /// Reads _pageViewModel, which only CreateConfigPages sets, so CreateConfigPages must run
        /// before this.
        /// </summary>
        protected override Error SaveConfiguration()
        {
            return _pageViewModel.SaveConfiguration();
        }

        protected override void CreateConfigPages()
        {
            ConfigModeType = Resource1.ConfigLayersView_ConfigModeNameServer;
            _pageViewModel = new LPRGlobalSettingsConfigPageViewModel();
            AddConfigPage(_pageViewModel);
        }

        protected override Tuple<RightType, RightType, RightType> GetRightTypes()
        {
            return new Tuple<RightType, RightType, RightType>(
                RightType.LPRGlobalSettingsConfigView,
                RightType.LPRGlobalSettingsUpdate,
                RightType.LPRGlobalSettingsDelete);
        }
    }
}
