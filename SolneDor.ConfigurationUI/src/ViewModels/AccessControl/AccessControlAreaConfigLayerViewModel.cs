using SolneDor.Base;
using SolneDor.Controls;
using SolneDor.Controls.ViewModels.Configuration;
using SolneDor.TextResources;
using System;

namespace SolneDor.ConfigurationUI.ViewModels.AccessControl
{
	/// <summary>
	/// Class represnt the access control area config layer view model.
	/// </summary>
	public class AccessControlAreaConfigLayerViewModel : ConfigLayerViewModel
	{
		#region PrivateMethods
		
		/// <summary>
		/// Create configuration pages.
		/// </summary>
		protected override void CreateConfigPages()
		{
			// Define view type
			this.ConfigModeType = Resource1.ConfigLayersView_ConfigModeNameServer;

			// Area General
			AccessControlAreaGeneralConfigPageViewModel accessControlAreaGeneralConfigPageViewModel =
				new AccessControlAreaGeneralConfigPageViewModel();
			// The owner is set before AddConfigPage, so the page already knows its layer when it
			// is added.
			accessControlAreaGeneralConfigPageViewModel.ConfigLayerViewModel = this;
			this.AddConfigPage(accessControlAreaGeneralConfigPageViewModel);
			
		}

	
        /// <summary>
        /// Get right types.
        /// </summary>
        /// <returns>Create, View and Edit right.</returns>
        protected override Tuple<RightType, RightType, RightType> GetRightTypes()
        {
            // Tuple order is create, view, then edit right.
            return new Tuple<RightType, RightType, RightType>(RightType.AccessControlZone, RightType.AccessControlZoneView, RightType.AccessControlZoneWrite);
        }
		#endregion
    }
}
