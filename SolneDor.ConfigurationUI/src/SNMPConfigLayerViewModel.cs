/*
 * Builds a configuration layer with one general config page under the system configuration mode,
 * and gives the base layer the same fixed triple of right types that the backup and e-mail list
 * layers return.
 */
using SolneDor.Base;
using SolneDor.BusinessLogic.HeavyweightEntities;
using SolneDor.Controls;
using SolneDor.TextResources;
using System;

namespace SolneDor.ConfigurationUI
{
	public class SNMPConfigLayerViewModel : ConfigLayerViewModel
	{
		#region Configuration

		private SNMPGeneralConfigPageViewModel _generalConfigPage;

		protected override void CreateConfigPages()
		{
			ConfigModeType = Resource1.ConfigLayersView_ConfigModeNameSystem;

			_generalConfigPage = new SNMPGeneralConfigPageViewModel();
			AddConfigPage( _generalConfigPage );
		}

		protected override Tuple<RightType, RightType, RightType> GetRightTypes()
		{
			return new Tuple<RightType, RightType, RightType>( (RightType)340, (RightType)341, (RightType)342 );
		}
		#endregion
	}
}
