/*
 * Builds the server configuration layer for a generic access control module. CreateConfigPages
 * marks the mode as server and adds a single general page linked back to this layer. GetRightTypes
 * returns the view, change and access rights for access control configuration, in that order.
 */
using SolneDor.Base;
using SolneDor.Controls;
using SolneDor.Controls.ViewModels.Configuration;
using SolneDor.TextResources;
using System;

namespace SolneDor.ConfigurationUI.ViewModels.AccessControl
{
	public class RuntimeGenericAccessControlConfigLayerViewModel : ConfigLayerViewModel
	{
		protected override void CreateConfigPages()
		{
			base.ConfigModeType = Resource1.ConfigLayersView_ConfigModeNameServer;
			RuntimeGenericAccessControlGeneralConfigPageViewModel configPage = new RuntimeGenericAccessControlGeneralConfigPageViewModel
			{
				ConfigLayerViewModel = this
			};
			AddConfigPage(configPage);
		}

		protected override Tuple<RightType, RightType, RightType> GetRightTypes()
		{
			return new Tuple<RightType, RightType, RightType>(RightType.ACCESS_CONTROL_CONFIG_VIEW, RightType.ACCESS_CONTROL_CONFIG_CHANGE, RightType.ACCESS_CONTROL_CONFIG_ACCESS);
		}
	}
}
