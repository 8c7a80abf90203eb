/*
 * Configuration layer for patrol settings. When its pages are created, it labels the layer with
 * the guard-tour mode name, adds one general page and turns off vertical scrolling for the layer.
 * Its access rights are checked against three PTZ rights.
 */
using SolneDor.Base;
using SolneDor.Controls;
using SolneDor.TextResources;

namespace SolneDor.ConfigurationUI
{
    public class PatrolConfigLayerViewModel : ConfigLayerViewModel
    {
        private PatrolGeneralConfigPageViewModel _generalConfigPage;

        protected override void CreateConfigPages()
        {
            this.ConfigModeType = Resource1.ConfigLayersView_ConfigModeNameGuardTours;
            
            this._generalConfigPage = new PatrolGeneralConfigPageViewModel();
            base.AddConfigPage(this._generalConfigPage);

            // Set after the page is added, this disables vertical scrolling for the whole layer;
            // the calendar, time range and video wall layers leave this flag untouched.
            this.IsVerticalScrollableDisabledForLayer = true;
        }

        /// <summary>
        /// Returns the right types for the config layer used for patrol configuration.
        /// </summary>
        /// <returns></returns>
        protected override System.Tuple<RightType, RightType, RightType> GetRightTypes()
        {
            // The rights come from the PTZ group rather than a patrol-named group: one each for
            // the app menu, the rhombus and the in-view button.
            return new System.Tuple<RightType, RightType, RightType>(RightType.AppMenuPTZConfigurationView,
                RightType.RhombusPTZConfigurationView,
                RightType.ButtonInPTZConfigurationView);
        }
    }
}
