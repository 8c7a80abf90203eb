namespace SolneDor.GatewayService
{
    /// <summary>
    /// JpegObject type for live images, with no extra members.
    /// </summary>
    public class LiveJPEGObject : JpegObject
    {
    }
}
