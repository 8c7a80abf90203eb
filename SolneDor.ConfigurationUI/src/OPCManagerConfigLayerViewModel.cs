/*
 * Configuration layer for an OPC manager entity, with one general page under the server config
 * mode name and guarded by the core service server rights. Saving writes only the entity's name
 * through the entity agent, reading the ID and name on the dispatcher thread.
 */
namespace SolneDor.ConfigurationUI
{
	using SolneDor.Base;
	using SolneDor.BusinessLogic;
	using SolneDor.BusinessLogic.HeavyweightEntities;
	using SolneDor.Controls;
	using SolneDor.Controls.ViewModels.Configuration;
	using SolneDor.TextResources;
	using System;
	using System.Windows;
	using GalaSoft.MvvmLight.Command;
	using System.Windows.Controls;

	public class OPCManagerConfigLayerViewModel : ConfigLayerViewModel
	{
		private OPCManagerGeneralConfigPageViewModel _generalConfigPage;        

		protected override void CreateConfigPages()
		{
			this.ConfigModeType = SolneDor.TextResources.Resource1.ConfigLayersView_ConfigModeNameServer;
			this._generalConfigPage = new OPCManagerGeneralConfigPageViewModel();
			base.AddConfigPage(this._generalConfigPage);
		}

		protected override Tuple<RightType, RightType, RightType> GetRightTypes()
		{
			return new Tuple<RightType, RightType, RightType>(RightType.CoreService_ServerAccessControl_Presets,
				RightType.CoreService_ServerAccessControl_BasicSettings,
				RightType.CoreService_ServerAccessControl_Permissions);
		}

        private long GetEntityID()
        {
            // Off the UI thread this reruns itself through the blocking Dispatcher.Invoke and
            // returns that result.
            if (!Dispatcher.CheckAccess())
            {
                return Dispatcher.Invoke(() => GetEntityID());
            }

            return LightweightEntity.ID;
        }

        private string GetEntityName()
        {
            if (!Dispatcher.CheckAccess())
            {
                return Dispatcher.Invoke(() => GetEntityName());
            }

            return this.HeavyweightEntityProperty.Name;
        }

        protected override Error SaveConfiguration()
        {
            // base.SaveConfiguration is not called here, so the save result is exactly the error
            // returned by SetName.
            var id = GetEntityID();
            var name = GetEntityName();

            return EntityAgent.SetName(id, name);
        }
	}
}
