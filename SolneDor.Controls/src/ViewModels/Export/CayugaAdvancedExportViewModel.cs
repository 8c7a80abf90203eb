/*
 * Extends the base export view model with user-specific password protection. It passes its
 * dependencies through to the base, with the last two base arguments null. When settings are read
 * it sets the protection mode, and for a non-empty password it stores the password's SHA-512
 * string instead of the plain text.
 */
using BVI.DataAccess.Interfaces.DataServices;
using Lanratra.Export.Advanced.UI.ViewModels;
using Lanratra.Export.Advanced.Contract.Export.Interfaces;
using SolneDor.Controls.Export;
using Lanratra.Export.Advanced.UI.Controller;
using SolneDor.Base;
using VMS.Contract.Controller;
using Lanratra.Shared.UI.Contract.Dialogs.Interfaces;
using System;

namespace SolneDor.Controls.ViewModels.Export
{
	public class CayugaAdvancedExportViewModel : AdvancedExportViewModel
	{
		private readonly IExportController _exportController;

		public CayugaAdvancedExportViewModel(
			IDataService dataService,
			IExportAccessController exportAccessController,
			IVideoController archiveController,
			IExportVideoSourceViewModelFactory exportVideoSourceViewModelFactory,
			IExportController exportController,
			IExportManagerViewModel exportManagerViewModel,
			Action openExportManagerWindow,
            Lanratra.Shared.UI.Contract.Dialogs.Interfaces.IDialogService dialogService,
			IFolderBrowserViewModel folderBrowserViewModel)
            : base(dataService, exportAccessController, archiveController,
			exportVideoSourceViewModelFactory, exportController, exportManagerViewModel,
			openExportManagerWindow, dialogService, folderBrowserViewModel, null, null)
		{
			// Its own reference is kept so ReadSettingsFromViewModel can write to the current
			// export.
			_exportController = exportController ?? throw new System.ArgumentNullException(nameof(exportController));
		}

		protected override void ReadSettingsFromViewModel()
		{
			// The base runs first, so the assignments below are the last ones made to
			// CurrentExport in this method.
			base.ReadSettingsFromViewModel();
			if (ProtectedExportSettingsViewModel.IsProtectedExportEnabled && ProtectedExportSettingsViewModel.IsUserSpecificPassword)
			{
				_exportController.CurrentExport.ProtectionMode = Lanratra.Export.Advanced.Contract.Export.Enums.ProtectionMode.UserSpecificPassword;
				// An empty password still sets the protection mode but leaves the existing
				// Password value as it is.
				if (!string.IsNullOrEmpty(ProtectedExportSettingsViewModel.Password))
				{
					_exportController.CurrentExport.Password = CryptUtils.CreateSha512AsString(ProtectedExportSettingsViewModel.Password);
				}
			}
		}
	}
}
