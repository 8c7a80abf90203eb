using Ozeki.VoIP;

namespace SolneDor.Controls.SIP
{
    /// <summary>
    /// Makes the SIP soft phone the phone registers and calls through, and sets the licence of its SDK.
    /// </summary>
    public interface ISoftPhoneFactory
    {
        void SetLicense(string userId, string licenseKey);

        ISoftPhone CreateSoftPhone(int minPort, int maxPort);
    }
}
