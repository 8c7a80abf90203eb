namespace SolneDor.GatewayService
{
    /// <summary>
    /// Creates the live RTSP stream that the RTSP proxy hands to a mobile camera's viewer.
    /// </summary>
    public interface IVideoHandling
    {
        RTSPObject Create_Live_RTSP(SessionContext context, long cameraID, string codec, int fps, int width, int height);
    }
}
