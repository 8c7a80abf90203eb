using SolneDor.Base;
using SolneDor.Controls;
using SolneDor.TextResources;

namespace SolneDor.ConfigurationUI
{
	/// <summary>
	/// Time Range configuration
	/// </summary>
	public class TimeRangeConfigLayerViewModel : ConfigLayerViewModel
	{
	    private TimeRangeGeneralConfigPageViewModel _generalConfigPage;

        #region ConfigLayerViewModel overrides

		/// <summary>
		/// Create all config pages of this config layer.
		/// </summary>
        protected override void CreateConfigPages()
        {
            // Sets the mode name shown for this layer, taken from the time resource entry, before
            // the general page is added.
            this.ConfigModeType = Resource1.ConfigLayersView_ConfigModeNameTime;
            
            this._generalConfigPage = new TimeRangeGeneralConfigPageViewModel();
            // The general settings page is the only page of this layer.
            base.AddConfigPage(this._generalConfigPage);
        }

		/// <summary>
		/// Returns the right types for the config layer used for time range configuration.
		/// </summary>
		/// <returns></returns>
        protected override System.Tuple<RightType, RightType, RightType> GetRightTypes()
        {
            // The three rights are, in order, the menu entry, the rhombus entry and the button
            // inside the time range view.
            return new System.Tuple<RightType, RightType, RightType>(RightType.AppMenuTimeRangeConfigurationView, 
                RightType.RhombusTimeRangeConfigurationView, RightType.ButtonInTimeRangeConfigurationView);
        }
        #endregion
	}
}
