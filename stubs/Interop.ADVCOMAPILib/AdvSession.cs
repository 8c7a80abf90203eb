// Stand-in for the session of the access-control server's COM API (ADVCOMAPILib.AdvSession). No such server can be
// had here: connecting fails as on a machine that reaches no server, so a session never logs on and its server stays
// null.
using System.Runtime.InteropServices;

namespace ADVCOMAPILib
{
    public class AdvSession
    {
        private const int RPC_S_SERVER_UNAVAILABLE = unchecked((int)0x800706BA);

        public string ServerName { get; set; }

        public IAdvServer Server { get; }

        public void Connect()
        {
            throw new COMException("No access-control server answers at '" + ServerName + "'.", RPC_S_SERVER_UNAVAILABLE);
        }

        public void Logon(string userName, string password, int flags, int timeout)
        {
            throw new COMException("The session is not connected to a server.", RPC_S_SERVER_UNAVAILABLE);
        }

        public void Logoff()
        {
        }

        public void Disconnect()
        {
        }
    }
}
