/*
 * Configures the server-mode config layer for a runtime generic access control entity: it adds one
 * general page linked back to this layer and supplies the generic-access-control rights for
 * entering configuration, creating and deleting.
 */
using SolneDor.BusinessLogic;
using SolneDor.Controls;
using SolneDor.Controls.ViewModels.Configuration;
using SolneDor.Base;
using System;
using System.Windows;
using SolneDor.DataAccess;
using System.ServiceProcess;
using SolneDor.ImageResources;
using SolneDor.TextResources;
using SolneDor.BusinessLogic.HeavyweightEntities;

// ReSharper disable once CheckNamespace
namespace SolneDor.ConfigurationUI
{
	public class RuntimeGenericAccessControlConfigLayerViewModel : ConfigLayerViewModel
	{
		protected override void CreateConfigPages()
		{
			ConfigModeType = Resource1.ConfigLayersView_ConfigModeNameServer;
			// The page gets its ConfigLayerViewModel back-reference before it is registered with
			// AddConfigPage.
			var rea = new RuntimeGenericAccessControlGeneralConfigPageViewModel();
			rea.ConfigLayerViewModel = this;
			AddConfigPage(rea);
		}

        protected override Tuple<RightType, RightType, RightType> GetRightTypes()
        {
			// The tuple order is enter-configuration, create, delete.
			return new Tuple<RightType, RightType, RightType>(RightType.GenericAccessControlEnterConfiguration,
				RightType.GenericAccessControlCreateEntity, RightType.GenericAccessControlDeleteEntity);
        }

	}
}
