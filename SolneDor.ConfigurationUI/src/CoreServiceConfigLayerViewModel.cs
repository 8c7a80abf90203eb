/*
 * Builds the configuration layer for a core service entity under the server config mode name. The
 * general page is always added. The flat-file logging page is always created, but it is added only
 * when the installation's current license enables flat-file logging. Access uses the core service
 * server rights, and two helpers read the entity's ID and name on the dispatcher thread.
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

	public class CoreServiceConfigLayerViewModel : ConfigLayerViewModel
	{
		private CoreServiceGeneralConfigPageViewModel _generalConfigPage;

		private CoreServiceFlatFileLoggingConfigPageViewModel _flatFileLoggingConfigPage;

		protected override void CreateConfigPages()
		{
            // The license is read from the installation the entity belongs to before any page is
            // added, so the set of pages depends on it.
            License currentLicense = InstallationManager.GetInstance().GetInstallation(LightweightEntity.InstallationID).LicenseAgent.CurrentLicense;

            this.ConfigModeType = SolneDor.TextResources.Resource1.ConfigLayersView_ConfigModeNameServer;
			this._generalConfigPage = new CoreServiceGeneralConfigPageViewModel();
			base.AddConfigPage(this._generalConfigPage);

            this._flatFileLoggingConfigPage = new CoreServiceFlatFileLoggingConfigPageViewModel();
            if(currentLicense.EnableFlatFileLogging)
            {
              	base.AddConfigPage(this._flatFileLoggingConfigPage);
            }
        }

		protected override Tuple<RightType, RightType, RightType> GetRightTypes()
		{
			return new Tuple<RightType, RightType, RightType>(
				RightType.CoreService_ServerAccessControl_Presets,
				RightType.CoreService_ServerAccessControl_BasicSettings,
				RightType.CoreService_ServerAccessControl_Permissions
				);
		}

        private long GetEntityID()
        {
            // Called off the UI thread, the method reruns itself through Dispatcher.Invoke, which
            // blocks until the value has been read on the dispatcher thread and then returns it.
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
	}
}
