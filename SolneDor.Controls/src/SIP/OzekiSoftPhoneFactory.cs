/*
 * Implements the soft-phone factory on the Ozeki VoIP SDK: it applies the license and creates a
 * soft phone on the local IP using the given port range.
 */
using Ozeki.Common;
using Ozeki.VoIP;

namespace SolneDor.Controls.SIP
{
    public class OzekiSoftPhoneFactory : ISoftPhoneFactory
    {
        public void SetLicense(string userId, string licenseKey)
        {
            LicenseManager.Instance.SetLicense(userId, licenseKey);
        }

        public ISoftPhone CreateSoftPhone(int minPort, int maxPort)
        {
            return SoftPhoneFactory.CreateSoftPhone(
                SoftPhoneFactory.GetLocalIP(),
                minPort,
                maxPort);
        }
    }
}
