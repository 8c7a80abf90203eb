/*
 * Decides whether a client of a given type may connect under a license, and logs any exception and
 * returns false on failure.
 */
using System;
using SolneDor.Base;
using SolneDor.BusinessLogic.License;
using SolneDor.GatewayService;

namespace SolneDor.VersatileApplicationBase.GatewayService
{
    internal class LicenseHandling
    {
        private readonly ILogger _log = LoggerFactory.GetLogger(typeof(LicenseHandling));

        internal bool CheckLicense(License license, CLIENTTYPE type, int currentlyConnectedClients)
        {
            var licenseValid = false;
            try
            {
                switch (type)
                {
                    case CLIENTTYPE.InterfaceUI:
                    case CLIENTTYPE.ClientSDK:
                        // The comparison is strict, so with a limit of 5, a client is allowed when
                        // 4 are connected and refused when 5 are.
                        licenseValid = currentlyConnectedClients < license.NumberOfConcurrentUsers;
                        break;
                    case CLIENTTYPE.Interface:
                        licenseValid = license.EnableMultimediaApplicationGateway;
                        break;
                }
            }
            catch (Exception e)
            {
                // A null license also throws and ends up here, so the result stays false.
                _log.Error("CheckLicense", $"Exception occurred: {e}");
            }

            return licenseValid;
        }
    }
}
