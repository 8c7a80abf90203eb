/*
 * JpegObject subtype that adds no members; its constructor only calls the base one.
 */
namespace SolneDor.GatewayService
{
    public class ArchiveJPEGObject : JpegObject
    {
        public ArchiveJPEGObject() : base()
        { }
    }
}
