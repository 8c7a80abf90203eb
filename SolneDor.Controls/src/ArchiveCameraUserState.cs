/*
 * Seven states: started, paused, stopped, their every-frame variants, and AVI exporting.
 */
using SolneDor.Base;
using SolneDor.BusinessLogic;

namespace SolneDor.Controls
{
    public enum ArchiveCameraUserState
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
