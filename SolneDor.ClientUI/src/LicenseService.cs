using System;
using SolneDor.Base;
using SolneDor.BusinessLogic;

namespace SolneDor.ClientUI
{
    /// <summary>
    /// Uploads a licence file to an installation's core service, which checks it and answers whether it took it.
    /// </summary>
    public class LicenseService : IDisposable
    {
        public Error UploadLicense(Guid installationID, byte[] license)
        {
            InstallationFacade installation = InstallationManager.GetInstance().GetInstallation(installationID);
            if (installation?.EntityAgent == null)
            {
                return new Error(ErrorCode.LicenseUploadFailed);
            }
            return installation.EntityAgent.SetLicense(license);
        }

        public void Dispose()
        {
        }
    }
}
