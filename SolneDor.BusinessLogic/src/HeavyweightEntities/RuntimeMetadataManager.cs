/*
 * Runtime entity storing web UI and REST API URLs, plus the address and port of a metadata
 * receiver and of an analytics server. The receiver also has a public key, and the analytics
 * server has a username and password.
 */
namespace SolneDor.BusinessLogic.HeavyweightEntities
{
    public class RuntimeMetadataManager : RuntimeHeavyweightEntity
    {
        public string WebUiUrl { get; set; }

        public string RestApiUrl { get; set; }
        public string MetadataReceiverIp { get; set; }
        public int MetadataReceiverPort { get; set; }
        public string MetadataReceiverPublicKey { get; set; }

        public string AnalyticsServerIp { get; set; }
        public int AnalyticsServerPort { get; set; }
        public string AnalyticsServerUsername { get; set; }
        public string AnalyticsServerPassword { get; set; }
    }
}
