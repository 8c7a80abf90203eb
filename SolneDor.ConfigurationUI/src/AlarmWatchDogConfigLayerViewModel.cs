/*
 * Sets up the configuration layer for an alarm watchdog entity: one general page under the system
 * config mode name, with access governed by the watchdog access-control rights.
 */
namespace SolneDor.ConfigurationUI
{
	using SolneDor.Base;
	using SolneDor.Controls;
	using SolneDor.Controls.ViewModels.Configuration;
	using SolneDor.TextResources;
	using System;

	public class AlarmWatchDogConfigLayerViewModel : ConfigLayerViewModel
	{
		private AlarmWatchDogGeneralConfigPageViewModel _generalConfigPage;

		protected override void CreateConfigPages()
		{
			this.ConfigModeType = SolneDor.TextResources.Resource1.ConfigLayersView_ConfigModeNameSystem;
			this._generalConfigPage = new AlarmWatchDogGeneralConfigPageViewModel();
			base.AddConfigPage(this._generalConfigPage);
		}

		protected override Tuple<RightType, RightType, RightType> GetRightTypes()
		{
			// The rights go in the order presets, basic settings, permissions, the same tuple
			// order the other layers use.
			return new Tuple<RightType, RightType, RightType>(RightType.AlarmWatchDog_WatchDogAccessControl_Presets, RightType.AlarmWatchDog_WatchDogAccessControl_BasicSettings, RightType.AlarmWatchDog_WatchDogAccessControl_Permissions);
		}
	}
}
