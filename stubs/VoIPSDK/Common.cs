// Stand-in for the licensing of the Ozeki VoIP SDK (Ozeki.Common): the SDK's licence is not held here, so every key
// is refused, the placeholder ones the callers give included.
using System;

namespace Ozeki.Common
{
    public class LicenseException : Exception
    {
        public LicenseException(string message, int errorCode) : base(message)
        {
            ErrorCode = errorCode;
        }

        public int ErrorCode { get; }
    }

    public class LicenseManager
    {
        private const int LicenseRefused = 1;

        public static LicenseManager Instance { get; } = new LicenseManager();

        public void SetLicense(string userId, string licenseKey)
        {
            throw new LicenseException("The licence of user '" + userId + "' was refused: this installation holds no VoIP SDK licence.", LicenseRefused);
        }
    }
}
