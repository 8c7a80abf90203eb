/*
 * Window-level contracts for the client. One repository lists all VmsWindowViewModel windows. The
 * main window properties hold the display mode, offline state, user and server display strings,
 * mode availability with tooltips and feature availability flags. Per-installation info exposes
 * the same kind of flags read-only, plus core service availability, version comparison flags and a
 * UI change block.
 */
using System;

using SolneDor.Base;
using SolneDor.BusinessLogic;
using SolneDor.Controls.ViewModels.Alarms;
using SolneDor.Controls.ViewModels.ArchiveMode;
using SolneDor.Controls.ViewModels.Configuration;
using SolneDor.Controls.ViewModels.DataExport;
using SolneDor.Controls.ViewModels.EntityTree;
using SolneDor.Controls.ViewModels.Events;
using SolneDor.Controls.ViewModels.GridObject;
using SolneDor.Controls.ViewModels.ISearch;
using SolneDor.Controls.ViewModels.LPR;

namespace SolneDor.Controls.ViewModels
{
    public interface IWindowViewModelRepository
    {
        System.Collections.Generic.IEnumerable<VmsWindowViewModel> AllWindows { get; }
    }

    /// <summary>
    /// Apart from CurrentDisplayMode and IsOfflineMode, every member is settable, so its holder can
    /// overwrite availability and tooltips at any time.
    /// </summary>
    internal interface IVmsMainWindowViewModelProperties
    {
        SolneDor.Base.DisplayMode CurrentDisplayMode { get; }
        bool IsOfflineMode { get; }
        string DisplayUserName { get; set; }
        string DisplayServerIP { get; set; }
        bool SurveillanceModeAvailable { get; set; }
        string SurveillanceModeToolTip { get; set; }
        bool ArchiveModeAvailable { get; set; }
        string ArchiveModeToolTip { get; set; }
        bool ReportModeAvailable { get; set; }
        string ReportModeToolTip { get; set; }
        bool ConfigModeAvailable { get; set; }
        string ConfigModeToolTip { get; set; }
        bool LPRModeAvailable { get; set; }
        string LPRModeToolTip { get; set; }
        bool MultiInstallationLoginAvailable { get; set; }
        bool ClientConfigurationAvailable { get; set; }

        bool GetProductIDAvailable { get; set; }
        bool UploadLicenseAvailable { get; set; }
        bool ActivateLicenseAvailable { get; set; }
        bool ChangePasswordAvailable { get; set; }
        bool CameraSharingAvailable { get; set; }
        bool LPRMasterDataEditingModeAvailable { get; set; }
        bool CustomFontColorsAvailable { get; set; }
        bool SequentialAlarmWindowAvailable { get; set; }
        bool ShowWriteProtectionAvailable { get; set; }
        bool MultiExportAvailable { get; set; }
        bool AccessControlDataEditorAvailable { get; set; }
    }

    /// <summary>
    /// Apart from CustomFontColorsAvailable, every availability flag of the main window properties
    /// also appears here read-only, together with AccessControlModeAvailable, which the main window
    /// lacks.
    /// </summary>
    public interface IInstallationInfo
    {
        System.Guid InstallationId { get; }
        bool MainCoreServiceAvailable { get; }
        bool ServerVersionEqual { get; }
        bool InstallationIsNewerThanClient { get; }
        bool InstallationIsOlderThanClient { get; }
        bool SurveillanceModeAvailable { get; }
        bool ArchiveModeAvailable { get; }
        bool ReportModeAvailable { get; }
        bool ConfigModeAvailable { get; }
        bool LPRModeAvailable { get; }

        bool AccessControlModeAvailable { get; }
        bool MultiInstallationLoginAvailable { get; }
        bool ClientConfigurationAvailable { get; }
        bool GetProductIDAvailable { get; }
        bool UploadLicenseAvailable { get; }
        bool ActivateLicenseAvailable { get; }
        bool ChangePasswordAvailable { get; }
        bool CameraSharingAvailable { get; }
        bool MultiExportAvailable { get; }
        bool ShowWriteProtectionAvailable { get; }
        bool LPRMasterDataEditingModeAvailable { get; }
        bool SequentialAlarmWindowAvailable { get; }
        bool BlockUiChanges { get; }
        bool AccessControlDataEditorAvailable { get; }
    }
}
