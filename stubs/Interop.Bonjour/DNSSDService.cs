// Stand-in for the DNS-SD service of Apple's Bonjour COM interop (namespace Bonjour). Bonjour isn't installed here,
// so creating the service fails with "class not registered", as on a machine without Bonjour; its callers handle
// that and find no Bonjour devices. The interop's enums, embedded in the caller as it was built, stay there.
using System.Runtime.InteropServices;

namespace Bonjour
{
    public class DNSSDService
    {
        private const int REGDB_E_CLASSNOTREG = unchecked((int)0x80040154);

        public DNSSDService()
        {
            throw new COMException("Bonjour is not installed: class not registered.", REGDB_E_CLASSNOTREG);
        }

        public DNSSDService Browse(int flags, uint ifIndex, string regType, string domain, DNSSDEventManager eventManager) => null;

        public DNSSDService Resolve(int flags, uint ifIndex, string serviceName, string regType, string domain, DNSSDEventManager eventManager) => null;

        public void Stop()
        {
        }
    }

    /// <summary>
    /// Receives the results of a service's operations.
    /// </summary>
    public class DNSSDEventManager
    {
    }

    /// <summary>
    /// The TXT record of a resolved service.
    /// </summary>
    public class TXTRecord
    {
    }
}
