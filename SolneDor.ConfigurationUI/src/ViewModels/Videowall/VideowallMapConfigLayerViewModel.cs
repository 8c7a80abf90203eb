/*
 * Configuration layer for video wall maps. It adds one general page, turns off vertical scrolling
 * and resizing in the constructor and again after the page is created, and reports the Videowall,
 * VideowallEdit and VideowallDelete right types.
 */
using System;
using System.Windows.Controls;
using SolneDor.Base;
using SolneDor.Controls.ViewModels.Configuration;
using SolneDor.TextResources;

namespace SolneDor.ConfigurationUI.ViewModels.Videowall
{
    public class VideowallMapConfigLayerViewModel : ConfigLayerViewModel
    {
        private VideowallMapGeneralConfigPageViewModel _generalConfigPage;

        public VideowallMapConfigLayerViewModel() : base(null)
        {
            IsVerticalScrollableDisabledForLayer = true;
            IsResizeable = ScrollBarVisibility.Disabled;
        }

        protected override void CreateConfigPages()
        {
            ConfigModeType = Resource1.ConfigLayersView_ConfigModeNameVideowall;

            // General page
            _generalConfigPage = new VideowallMapGeneralConfigPageViewModel();
            AddConfigPage(_generalConfigPage);

            // Reapplies the constructor's scroll and resize settings once the page has been added.
            IsVerticalScrollableDisabledForLayer = true;
            IsResizeable = ScrollBarVisibility.Disabled;
        }

        protected override Tuple<RightType, RightType, RightType> GetRightTypes()
        {
            return new Tuple<RightType, RightType, RightType>(RightType.Videowall, RightType.VideowallEdit, RightType.VideowallDelete);
        }
    }
}
