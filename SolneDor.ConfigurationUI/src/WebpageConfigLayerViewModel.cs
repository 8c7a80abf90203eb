/*
 * Sets up the websites configuration layer. CreateConfigPages names the mode and adds a single
 * WebpageConfigPageViewModel, which is also kept in a field. GetRightTypes returns three right
 * types made by casting fixed numbers to RightType.
 */
using SolneDor.BusinessLogic;
using SolneDor.Controls;
using SolneDor.TextResources;
using System;
using SolneDor.Base;

namespace SolneDor.ConfigurationUI {
	public class WebpageConfigLayerViewModel : ConfigLayerViewModel {
		#region Common
		WebpageConfigPageViewModel _generalConfigPage;
		#endregion Common

		#region Override ConfigLayerViewModel
		protected override void CreateConfigPages() {
			ConfigModeType = Resource1.ConfigLayersView_ConfigModeNameWebsites;
			_generalConfigPage = new WebpageConfigPageViewModel();
			AddConfigPage(_generalConfigPage);
		}

		protected override Tuple<RightType, RightType, RightType> GetRightTypes() {
			return new Tuple<RightType, RightType, RightType>((RightType)150, (RightType)151, (RightType)152);
		}

		#endregion Override ConfigLayerViewModel
	}
}
