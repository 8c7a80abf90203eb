using System.Collections.Generic;

namespace Ocularis
{
    /// <summary>
    /// Login data an adapter hands to the viewer through IEltarelProvider: the server logged in
    /// to, the user, the session token and every recording server of the system.
    /// </summary>
    public class EltarelData
    {
        public string MasterServer { get; set; }
        public string UserName { get; set; }
        public string Token { get; set; }
        public IList<string> AllServers { get; set; }
    }
}
