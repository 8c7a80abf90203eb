/*
 * Configuration layer for video wall screens. It labels the layer with the other-hardware mode
 * name and adds a single general page. Access is governed by the three video wall screen rights
 * for the app menu, the rhombus and the in-view button.
 */
using SolneDor.Base;
using SolneDor.Controls;
using SolneDor.TextResources;

namespace SolneDor.ConfigurationUI
{
    public class VideowallScreenConfigLayerViewModel : ConfigLayerViewModel
    {
        private VideowallScreenConfigPageViewModel _generalConfigPage;

        protected override void CreateConfigPages()
        {
            // The mode label is the shared other-hardware name, not one specific to video walls.
            this.ConfigModeType = Resource1.ConfigLayersView_ConfigModeNameOtherHardware;

            this._generalConfigPage = new VideowallScreenConfigPageViewModel();
            base.AddConfigPage(this._generalConfigPage);
        }

        /// <summary>
        /// Returns the right types for the config layer used for video wall screen configuration.
        /// </summary>
        /// <returns></returns>
        protected override System.Tuple<RightType, RightType, RightType> GetRightTypes()
        {
            return new System.Tuple<RightType, RightType, RightType>(RightType.AppMenuVideowallScreenConfigurationView,
                RightType.RhombusVideowallScreenConfigurationView,
                RightType.ButtonInVideowallScreenConfigurationView);
        }
    }
}
