/*
 * Decides whether an installation holds a license that passes a caller-supplied predicate,
 * returning false rather than throwing when the installation or license can't be found. The Guid
 * overload looks the installation up through the InstallationManager singleton, then hands off to
 * the facade overload.
 */
using System;
using SolneDor.Base;

namespace SolneDor.BusinessLogic
{
    public class LicenseCheck
    {
        private static readonly ILogger Log = LoggerFactory.GetLogger(typeof(LicenseCheck));

        public bool IsLicensed(Guid installationID, Func<License.License, bool> check)
        {
            // The empty Guid counts as unlicensed without a lookup.
            if (installationID.Equals(Guid.Empty)) { return false; }

            InstallationFacade installation;
            try
            {
                 installation = InstallationManager.GetInstance().GetInstallation(installationID);
            }
            catch (Exception ex)
            {
                Log.Error(nameof(IsLicensed), $"Unable to get installation for {installationID}: {ex}");
                // Lookup failures are logged with the full exception and treated as unlicensed.
                return false;
            }

            return IsLicensed(installation, check);
        }
        public bool IsLicensed(IInstallationFacade installationFacade, Func<License.License, bool> check)
        {
            if (installationFacade == null) { return false; }

            var license = installationFacade.LicenseAgent.CurrentLicense;
            if (license == null) { return false; }

            // The predicate only runs when a current license exists.
            return check(license);
        }

    }

}
