/*
 * Configuration layer for video wall screens. It adds one general page under the other-hardware
 * mode name and keeps the base scroll and resize settings. It reports the same Videowall,
 * VideowallEdit and VideowallDelete right types as the video wall map layer.
 */
using System;
using SolneDor.Base;
using SolneDor.Controls.ViewModels.Configuration;
using SolneDor.TextResources;

namespace SolneDor.ConfigurationUI.ViewModels.Videowalls
{
    public class VideowallScreenConfigLayerViewModel : ConfigLayerViewModel
    {
        private VideowallScreenConfigPageViewModel _generalConfigPage;
        protected override void CreateConfigPages()
        {
            ConfigModeType = Resource1.ConfigLayersView_ConfigModeNameOtherHardware;
            _generalConfigPage = new VideowallScreenConfigPageViewModel();
            AddConfigPage(_generalConfigPage);
        }

        protected override Tuple<RightType, RightType, RightType> GetRightTypes() {
            return new  Tuple<RightType, RightType, RightType>(RightType.Videowall, RightType.VideowallEdit, RightType.VideowallDelete);
        }
        public VideowallScreenConfigLayerViewModel() : base(null)
        {

        }
    }
}
