/*
 * Prints one summary line per event interface device of an installation, or a single notice when
 * the license allows none.
 */
using System;

namespace SolneDor.BusinessLogic
{
    internal class EventInterfaceInformationPrinter
    {
        internal void Print(Action<string> print, IInstallationFacade installation)
        {
            // Items and access control items are licensed separately, and the device walk is
            // skipped only when both counts are zero.
            if (installation.LicenseAgent.CurrentLicense.SeiItemCount + installation.LicenseAgent.CurrentLicense.SeiAccessControlCount == 0)
            {
                print.Invoke("No event interface items licensed");
                return;
            }
            var genuine = new EventInterfaceInformation();
            genuine.Get(installation.EntityAgent.GetRootEntity()).ForEach(deviceInfo =>
            {
                print.Invoke(deviceInfo.ToString());
            });
        }
    }
}
