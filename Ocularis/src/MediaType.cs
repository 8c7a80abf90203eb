/*
 * Media kinds run from Unknown 0 to Metadata 3; MediaTypeVideo equals Video, which is 1.
 */
namespace Ocularis
{
    [System.Runtime.InteropServices.ComVisible(true)]
    public enum MediaType { Unknown = 0, Video, Audio, Metadata,
        // the adapters' spelling
        MediaTypeVideo = Video }
}
