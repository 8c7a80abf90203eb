using System;
using System.Linq;
using SolneDor.Base;
using SolneDor.BusinessLogic;
using SolneDor.TextResources;

namespace SolneDor.Controls.ViewModels
{
    /// <summary>
    /// What one logged-in installation offers the current user: the modes and menu entries its
    /// licence, the user's rights and the server's state allow. Update reads them; the main
    /// window offers an entry when one installation does.
    /// </summary>
    internal class InstallationInfoAdapter : IInstallationInfo
    {
        private readonly IInstallationFacade _installation;
        private readonly LicenseCheck _licenseCheck = new LicenseCheck();

        public InstallationInfoAdapter(IInstallationFacade installation)
        {
            _installation = installation;
            InstallationId = installation.InstallationID;
        }

        public Guid InstallationId { get; private set; }
        public bool MainCoreServiceAvailable { get; private set; }
        public bool ServerVersionEqual { get; private set; }
        public bool InstallationIsNewerThanClient { get; private set; }
        public bool InstallationIsOlderThanClient { get; private set; }
        public bool SurveillanceModeAvailable { get; private set; }
        public bool ArchiveModeAvailable { get; private set; }
        public bool ReportModeAvailable { get; private set; }
        public bool ConfigModeAvailable { get; private set; }
        public bool LPRModeAvailable { get; private set; }
        public bool AccessControlModeAvailable { get; private set; }
        public bool MultiInstallationLoginAvailable { get; private set; }
        public bool ClientConfigurationAvailable { get; private set; }
        public bool GetProductIDAvailable { get; private set; }
        public bool UploadLicenseAvailable { get; private set; }
        public bool ActivateLicenseAvailable { get; private set; }
        public bool ChangePasswordAvailable { get; private set; }
        public bool CameraSharingAvailable { get; private set; }
        public bool MultiExportAvailable { get; private set; }
        public bool ShowWriteProtectionAvailable { get; private set; }
        public bool LPRMasterDataEditingModeAvailable { get; private set; }
        public bool SequentialAlarmWindowAvailable { get; private set; }
        public bool BlockUiChanges { get; private set; }
        public bool AccessControlDataEditorAvailable { get; private set; }

        public void Update()
        {
            var authAgent = _installation.AuthAgent;
            var entityAgent = _installation.EntityAgent;
            long branchID = entityAgent.GetLightweightEntity(authAgent.CurrentUserID)?.GetBranchID() ?? 0;
            bool isAdmin = authAgent.CurrentUserIsAdmin;
            bool isActiveDirectoryUser = !string.IsNullOrWhiteSpace(authAgent.CurrentUserActiveDirectoryName);
            var rights = authAgent.GetAllValidRightsForCurrentUser();
            bool hasAdminLikeRight = isAdmin || rights.Exists(right => RightTypeExtensions.AdminRights.Contains(right.Type));
            var license = _installation.LicenseAgent.CurrentLicense;
            var user = authAgent.GetUser(authAgent.CurrentUserID);

            MainCoreServiceAvailable = _installation.IsMainCoreServiceAvailable;
            InstallationIsNewerThanClient = _installation.InstallationIsNewerThanClient;
            InstallationIsOlderThanClient = _installation.InstallationIsOlderThanClient;
            ServerVersionEqual = !InstallationIsNewerThanClient && !InstallationIsOlderThanClient;

            SurveillanceModeAvailable = true;
            ArchiveModeAvailable = isAdmin || rights.Exists(right => right.Type == RightType.Read);
            ReportModeAvailable = isAdmin || RightsCheck.CurrentUserHasRight(InstallationId, branchID, RightType.ReportCreate)
                || (branchID == 0 && entityAgent.GetLightweightEntitiesByType(EntityType.Branch)
                    .Any(branch => RightsCheck.CurrentUserHasRight(InstallationId, branch.ID, RightType.ReportCreate)));
            ConfigModeAvailable = ServerVersionEqual && hasAdminLikeRight;
            LPRModeAvailable = IsLicensed(l => l.EnableLPRMode);
            AccessControlModeAvailable = IsLicensed(l => l.EnableAccessControl);

            MultiInstallationLoginAvailable = OemResources.IsOnSSIVersion || IsLicensed(l => l.EnableMultiInstallationLogin);
            ClientConfigurationAvailable = hasAdminLikeRight;
            GetProductIDAvailable = isAdmin;
            UploadLicenseAvailable = isAdmin;
            ActivateLicenseAvailable = isAdmin && (OemResources.IsOnSSIVersion || license == null || license.IsNullLicense
                || license.ExpirationDate > 0 || license.IsTrialPeriodEnabled || license.IsEmergencyMode);
            ChangePasswordAvailable = (isAdmin || (user != null && user.AllowPasswordChange)) && !isActiveDirectoryUser;
            CameraSharingAvailable = MainCoreServiceAvailable && IsLicensed(l => l.EnableCameraSharing);
            MultiExportAvailable = isAdmin || rights.Exists(right => right.Type == RightType.MultiExportRead);
            ShowWriteProtectionAvailable = isAdmin || rights.Exists(right => right.Type == RightType.OverwriteRemoveWriteProtection);
            bool lprUnitAvailable = entityAgent.GetLightweightEntitiesByType(EntityType.LprUnit)
                .Any(unit => unit.CurrentUserHasRight(RightType.LPREventRead) || unit.CurrentUserHasRight(RightType.LPREventEdit));
            LPRMasterDataEditingModeAvailable = LPRModeAvailable && (lprUnitAvailable || isAdmin);
            SequentialAlarmWindowAvailable = IsLicensed(l => l.EnableSequentialAlarmWindow);
            AccessControlDataEditorAvailable = AccessControlModeAvailable && RightsCheck.CurrentUserHasRight(InstallationId, branchID, RightType.AccessControlDataEdit);
            BlockUiChanges = _installation.CurrentUserProfile?.BlockUIChanges ?? false;
        }

        private bool IsLicensed(Func<BusinessLogic.License.License, bool> check)
        {
            return _licenseCheck.IsLicensed(_installation, check);
        }
    }
}
