/*
 * Runtime entity giving a device manager ID plus an IP address or hostname and a port.
 */
namespace SolneDor.BusinessLogic.HeavyweightEntities
{
    public class RuntimeWebPlayerStreamer : RuntimeHeavyweightEntity
    {
        public long DeviceManagerId { get; set; }
        public string IpOrHostname { get; set; }

        public int Port { get; set; }
    }
}
