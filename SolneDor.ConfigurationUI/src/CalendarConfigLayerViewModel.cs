using SolneDor.Base;
using SolneDor.Controls;
using SolneDor.TextResources;

namespace SolneDor.ConfigurationUI
{
    /// <summary>
    /// Calendar configuration
    /// </summary>
    public class CalendarConfigLayerViewModel : ConfigLayerViewModel
    {
        private CalendarConfigPageGeneralViewModel _generalConfigPage;

        #region ConfigLayerViewModel overrides

        /// <summary>
        /// Create all config pages of this config layer.
        /// </summary>
        protected override void CreateConfigPages()
        {
            // Sets the mode name shown for this layer, taken from the system resource entry,
            // before the general page is added.
            this.ConfigModeType = Resource1.ConfigLayersView_ConfigModeNameSystem;

            this._generalConfigPage = new CalendarConfigPageGeneralViewModel();
            // The general settings page is the only page of this layer.
            base.AddConfigPage(this._generalConfigPage);
        }

        /// <summary>
        /// Returns the right types for the config layer used for calendar configuration.
        /// </summary>
        /// <returns></returns>
        protected override System.Tuple<RightType, RightType, RightType> GetRightTypes()
        {
            // The three rights are, in order, the application menu entry, the rhombus entry and
            // the button inside the calendar view.
            return new System.Tuple<RightType, RightType, RightType>(RightType.AppMenuCalendarConfigurationView,
                RightType.RhombusCalendarConfigurationView, RightType.ButtonInCalendarConfigurationView);
        }

        #endregion
    }
}
