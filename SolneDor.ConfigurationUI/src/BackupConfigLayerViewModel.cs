/*
 * Builds a configuration layer with one general config page, filed under the system configuration
 * mode, and gives the base layer a fixed triple of right types, the same triple the e-mail list
 * and SNMP layers use.
 */
using SolneDor.Base;
using SolneDor.BusinessLogic.HeavyweightEntities;
using SolneDor.Controls;
using SolneDor.TextResources;
using System;

namespace SolneDor.ConfigurationUI
{
	public class BackupConfigLayerViewModel : ConfigLayerViewModel
	{
		#region Configuration

		private BackupGeneralConfigPageViewModel _generalConfigPage;

		protected override void CreateConfigPages()
		{
			ConfigModeType = Resource1.ConfigLayersView_ConfigModeNameSystem;

			_generalConfigPage = new BackupGeneralConfigPageViewModel();
			AddConfigPage( _generalConfigPage );
		}

		protected override Tuple<RightType, RightType, RightType> GetRightTypes()
		{
			return new Tuple<RightType, RightType, RightType>( (RightType)340, (RightType)341, (RightType)342 );
		}
		#endregion
	}
}
