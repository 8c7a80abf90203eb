/*
 * Derives the main window's display texts, mode availability flags and tooltips from the current
 * list of installations, and writes them into the properties object given at construction.
 * Connection texts come from installation facades. Availability comes from installation info
 * objects, where a feature is generally on when at least one installation offers it. Archive mode
 * and camera sharing also read IsOfflineMode from the same properties object, so the value it
 * holds at call time affects the result.
 */
using System.Collections.Generic;
using System.Linq;
using SolneDor.TextResources;
using SolneDor.BusinessLogic;

namespace SolneDor.Controls.ViewModels
{
    internal class VmsMainWindowViewModelPropertiesUpdater
    {
        /// <summary>
        /// Target of every update; the updater reads IsOfflineMode from it as well as writing to
        /// it.
        /// </summary>
        private readonly IVmsMainWindowViewModelProperties _properties;

        internal VmsMainWindowViewModelPropertiesUpdater(IVmsMainWindowViewModelProperties properties)
        {
            _properties = properties;
        }

        public void UpdateUserNameAndServerIP(List<IInstallationFacade> installations)
        {
            // Display texts are chosen by count: zero installations gives the not-connected
            // strings, exactly one shows that installation's core service host and current user
            // name, and two or more show the multi-installation login texts instead of picking
            // one.
            switch (installations.Count)
            {
                case 0:
                    _properties.DisplayServerIP = Resource1.DisplayServerIPNotConnected;
                    _properties.DisplayUserName = Resource1.DisplayUserNameNotConnected;
                    break;
                case 1:
                    _properties.DisplayServerIP = installations[0].EntityAgent.CoreServiceAddress.Host;
                    _properties.DisplayUserName = installations[0].AuthAgent.GetCurrentUserName();
                    break;
                default:
                    _properties.DisplayServerIP = Resource1.DisplayServerIPMultiInstallationLogin;
                    _properties.DisplayUserName = Resource1.DisplayUserNameMultiInstallationLogin;
                    break;
            }
        }

        /// <summary>
        /// Recomputes every mode and menu flag; with an empty list all Any-based flags become
        /// false, while archive mode can still be true in offline mode and custom font colors
        /// become true.
        /// </summary>
        public void UpdateAvailabilityAndToolTips(List<IInstallationInfo> installations)
        {
            UpdateModes(installations);
            UpdateMenuItems(installations);
        }

        private void UpdateMenuItems(List<IInstallationInfo> installations)
        {
            // Each menu item is offered if any installation offers it; for example, with two
            // installations where only the second allows license upload, UploadLicenseAvailable is
            // true.
            _properties.MultiInstallationLoginAvailable = installations.Any(installation => installation.MultiInstallationLoginAvailable);
            _properties.ClientConfigurationAvailable = installations.Any(installation => installation.ClientConfigurationAvailable);
            _properties.GetProductIDAvailable = installations.Any(installation => installation.GetProductIDAvailable);
            _properties.UploadLicenseAvailable = installations.Any(installation => installation.UploadLicenseAvailable);
            _properties.ActivateLicenseAvailable = installations.Any(installation => installation.ActivateLicenseAvailable);
            _properties.ChangePasswordAvailable = installations.Any(installation => installation.ChangePasswordAvailable);
            _properties.LPRMasterDataEditingModeAvailable = installations.Any(installation => installation.LPRMasterDataEditingModeAvailable);
            // Inverted rule: custom font colors are allowed only when no installation blocks UI
            // changes, so a single blocking installation disables them for all.
            _properties.CustomFontColorsAvailable = !installations.Any(installation => installation.BlockUiChanges);

            UpdateMenuItemsDependingOnClientVersion(installations);
        }

        /// <summary>
        /// On the version flagged by OemResources.IsOnSSIVersion the five listed items are forced
        /// off regardless of what installations report; otherwise they follow the any-installation
        /// rule, with camera sharing additionally depending on offline mode.
        /// </summary>
        private void UpdateMenuItemsDependingOnClientVersion(List<IInstallationInfo> installations)
        {
            //SSI: Alarmbox, Schreibschutz anzeigen, Mehrfach-Export, Zugangskontrolle editieren, CameraSharing
            if (OemResources.IsOnSSIVersion)
            {
                _properties.SequentialAlarmWindowAvailable = false;
                _properties.ShowWriteProtectionAvailable = false;
                _properties.MultiExportAvailable = false;
                _properties.AccessControlDataEditorAvailable = false;
                _properties.CameraSharingAvailable = false;
                return;
            }

            _properties.SequentialAlarmWindowAvailable = installations.Any(installation => installation.SequentialAlarmWindowAvailable);
            _properties.ShowWriteProtectionAvailable = installations.Any(installation => installation.ShowWriteProtectionAvailable);
            _properties.MultiExportAvailable = installations.Any(installation => installation.MultiExportAvailable);
            _properties.AccessControlDataEditorAvailable = installations.Any(installation => installation.AccessControlDataEditorAvailable);

            // CameraSharing ist nicht verfügbar, wenn alle Installationen im Offline Modus sind (keine CoreService Verbindung)
            _properties.CameraSharingAvailable =
                !_properties.IsOfflineMode && installations.Any(installation => installation.CameraSharingAvailable);
        }

        /// <summary>
        /// The main core service flag is computed once and shared by the report, config and LPR
        /// updates; surveillance and archive ignore it.
        /// </summary>
        private void UpdateModes(List<IInstallationInfo> installations)
        {
            UpdateSurveillanceMode(installations);
            UpdateArchiveMode(installations);
            bool mainCoreServiceAvailable = installations.Any(installation => installation.MainCoreServiceAvailable);
            UpdateReportMode(installations, mainCoreServiceAvailable);
            UpdateConfigMode(installations, mainCoreServiceAvailable);
            UpdateLprMode(installations, mainCoreServiceAvailable);
        }

        private void UpdateArchiveMode(List<IInstallationInfo> installations)
        {
            // In offline mode archive is forced available regardless of the list; otherwise any
            // installation granting it suffices, and the tooltip shows either the mode description
            // or the not-authorized text.
            _properties.ArchiveModeAvailable = _properties.IsOfflineMode || installations.Any(installation => installation.ArchiveModeAvailable);
            _properties.ArchiveModeToolTip = _properties.ArchiveModeAvailable ? Resource1.TooltipArchiveMode : Resource1.TooltipNotAuthorized;
        }

        private void UpdateSurveillanceMode(List<IInstallationInfo> installations)
        {
            // Surveillance falls back to the not-available tooltip, unlike archive and config,
            // which use not-authorized.
            _properties.SurveillanceModeAvailable = installations.Any(installation => installation.SurveillanceModeAvailable);
            _properties.SurveillanceModeToolTip = _properties.SurveillanceModeAvailable ? Resource1.TooltipSurveillenceMode : Resource1.TooltipNotAvailable;
        }

        private void UpdateLprMode(List<IInstallationInfo> installations, bool mainCoreServiceAvailable)
        {
            // Without a reachable main core service, LPR is disabled with a dedicated tooltip
            // whatever the installations report; with it, one tooltip text covers both not
            // licensed and not authorized.
            if (mainCoreServiceAvailable)
            {
                _properties.LPRModeAvailable = installations.Any(installation => installation.LPRModeAvailable);
                _properties.LPRModeToolTip = _properties.LPRModeAvailable ? Resource1.TooltipLPRMode : Resource1.TooltipNotLicensedOrNotAuthorized;
            }
            else
            {
                _properties.LPRModeAvailable = false;
                _properties.LPRModeToolTip = Resource1.TooltipMainCoreServiceNotAvailable;
            }
        }

        private void UpdateConfigMode(List<IInstallationInfo> installations, bool mainCoreServiceAvailable)
        {
            if (mainCoreServiceAvailable)
            {
                _properties.ConfigModeAvailable = installations.Any(installation => installation.ConfigModeAvailable);
                _properties.ConfigModeToolTip = _properties.ConfigModeAvailable ? Resource1.TooltipConfigurationMode : Resource1.TooltipNotAuthorized;
            }
            else
            {
                _properties.ConfigModeAvailable = false;
                _properties.ConfigModeToolTip = Resource1.TooltipMainCoreServiceNotAvailable;
            }

            // A version mismatch is only reported for exactly one installation and replaces
            // whichever tooltip was chosen above, but leaves ConfigModeAvailable unchanged; for
            // example, ServerVersionEqual false with InstallationIsOlderThanClient true shows the
            // client-newer text.
            if (installations.Count == 1 && !installations[0].ServerVersionEqual)
            {
                _properties.ConfigModeToolTip = installations[0].InstallationIsOlderThanClient
                    ? Resource1.VersionMismatchClientNewer_Tooltip
                    : Resource1.VersionMismatchClientOlder_Tooltip;
            }
        }

        private void UpdateReportMode(List<IInstallationInfo> installations, bool mainCoreServiceAvailable)
        {
            // Report mode needs the main core service and at least one installation granting it;
            // the branches below assign the same result again together with the matching tooltip.
            _properties.ReportModeAvailable = mainCoreServiceAvailable && installations.Any(installation => installation.ReportModeAvailable);

            if (mainCoreServiceAvailable)
            {
                _properties.ReportModeAvailable = installations.Any(installation => installation.ReportModeAvailable);
                _properties.ReportModeToolTip = _properties.ReportModeAvailable ? Resource1.TooltipReportMode : Resource1.TooltipNotAuthorized;
                return;
            }

            _properties.ReportModeAvailable = false;
            _properties.ReportModeToolTip = Resource1.TooltipMainCoreServiceNotAvailable;
        }
    }
}
