/*
 * Whether samples are grabbed, and if so, through DirectShow.
 */
namespace SolneDor.Media
{
    public enum SampleGrabberType
    {
        None = 0,
        DirectShow = 1
    }
}
