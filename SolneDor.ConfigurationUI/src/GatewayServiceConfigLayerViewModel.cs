/*
 * Sets up the configuration layer for a gateway service: one general page under the server config
 * mode name.
 */
namespace SolneDor.ConfigurationUI
{
	using SolneDor.Base;
	using SolneDor.Controls;
	using SolneDor.Controls.ViewModels.Configuration;
	using SolneDor.TextResources;
	using System;

	public class GatewayServiceConfigLayerViewModel : ConfigLayerViewModel
	{
		private GatewayServiceConfigPageViewModel _generalConfigPage;

		protected override void CreateConfigPages()
		{
			this.ConfigModeType = SolneDor.TextResources.Resource1.ConfigLayersView_ConfigModeNameServer;
			this._generalConfigPage = new GatewayServiceConfigPageViewModel();
			base.AddConfigPage(this._generalConfigPage);
		}

		protected override Tuple<RightType, RightType, RightType> GetRightTypes()
		{
			// Access reuses the core service server rights in the order presets, basic settings,
			// permissions.
			return new Tuple<RightType, RightType, RightType>(
				RightType.CoreService_ServerAccessControl_Presets,
				RightType.CoreService_ServerAccessControl_BasicSettings,
				RightType.CoreService_ServerAccessControl_Permissions
				);
		}
	}
}
