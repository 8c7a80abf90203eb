/*
 * Stores a server's host, HTTP port and SN as a heavyweight entity.
 */
using SolneDor.Base;

namespace SolneDor.BusinessLogic.HeavyweightEntities
{
    public class BviServerConfig : HeavyweightEntity
    {
        public string Host { get; set; }
        public int HttpPort { get; set; }
        public string SN { get; set; }
    }
}
