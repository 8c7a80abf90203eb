/*
 * Supplies a video privacy mask encoded as one string.
 */
namespace Ocularis
{
    [System.Runtime.InteropServices.ComVisible(true)]
    public interface IVideoMask
    {
        string GetPrivacyMask();
    }

}
