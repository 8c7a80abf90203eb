/*
 * Lists a camera tile's playback states, including every-frame playback and AVI export.
 */
namespace SolneDor.Media.GridObjects
{
    public enum CameraUserState
    {
        Started,
        Paused,
        Stopped,
        ShowEveryFrameStarted,
        ShowEveryFramePaused,
        ShowEveryFrameStopped,
        AviExporting
    }
}
