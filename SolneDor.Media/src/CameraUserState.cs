/*
 * States of a camera view: started, paused, stopped, their ShowEveryFrame variants, and AVI
 * export.
 */
namespace SolneDor.Media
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
