namespace SolneDor.GatewayService
{
    /// <summary>
    /// The gateway's RTSP proxy (its callers use the RtspProxy class itself).
    /// </summary>
    public interface IRtspProxy
    {
    }
}
