using System;
using System.Windows;
using SolneDor.BusinessLogic;
using SolneDor.ClientUI.Properties;
using SolneDor.Controls;
using SolneDor.Base;

namespace SolneDor.ClientUI
{
	/// <summary>
	/// Command that opens the installation login dialog and resets the active installation if no
	/// installation stays logged in.
	/// </summary>
	public class MultiInstallationLoginRelayCommand : RelayCommand
	{
		public MultiInstallationLoginRelayCommand()
		{	
			// Execute this Lambda Method
			ExecuteProperty = InstallationAdministration;
		}

		private static readonly Logger log = LoggerFactory.GetLogger(typeof(MultiInstallationLoginRelayCommand));

		/// <summary>
		/// Shows the dialog for the Installation administration
		/// </summary>
		/// <param name="state">Context of the current command</param>
		private void InstallationAdministration(Object state)
		{
			var vm = new MultiInstallationLoginListViewModel();
			var multiInstallationLoginView = new MultiInstallationLoginView
			{
				DataContext = vm
			};
			
			// The license timer and notification use this dialog as their owner while it is open,
			// so their messages show above it.
			vm.Owner = multiInstallationLoginView;

			// To change license notification behavior, because of additional instance on current window
			LicenseCheckTimer.GetInstance().Owner = multiInstallationLoginView;
			LicenseChangeNotification.GetInstance().Owner = multiInstallationLoginView;

			multiInstallationLoginView.ShowDialog();
			// Applies the dialog's changes only after it has closed.
			vm.SaveChanges();


			// Reset first owner back to start logic
			LicenseCheckTimer.GetInstance().Owner = null;
			LicenseChangeNotification.GetInstance().Owner = null;

			// Check if something has happen to not logged in Installations
			if (InstallationManager.GetInstance().GetInstallationIDs().Count == 0)
			{
				// Reset ServerID to start installation and support CloudClient
				MenuCommands.ChangeInstallation(null);
			}
		}
	}
}
