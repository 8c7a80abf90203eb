/*
 * Holds the runtime settings of a VCA API module: authentication, the external service host and
 * port, XML export, plugin identity and capability flags. Every flag defaults to off and every
 * string to empty, except CanObjectTracking, which defaults to true.
 */
using SolneDor.Base;

namespace SolneDor.BusinessLogic.HeavyweightEntities
{
    public class RuntimeVcaApi : RuntimeVersatileApplication
    {
        public bool UseAuthentication = false;
        public bool UseExternalService = false;
        public bool XmlExportWithImages = false;
        public bool CanLPR = false;
        public int ExternalServicePort = 0;
        public string PluginManufacturer = "";
        public string PluginType = "";
        public string PluginVersion = "";
        public string PluginPath = "";
        public string Username = "";
        public string Password = "";
        public string ExternalServiceHostnameOrIP = "";
        public string XmlExportPath = "";
        public bool CanObjectTracking = true;
    }
}
