using System;
using System.Collections.Generic;
using SolneDor.Base;
using SolneDor.Media.GridObjects;

namespace SolneDor.Controls.Archive
{
    /// <summary>
    /// Plays the archive of the cameras a grid object manager handles: one archive time, synchronized over
    /// the cameras or not, play and step in both directions, pause and goto.
    /// </summary>
    public interface IArchiveController
    {
        event Action<IList<IArchiveGridObject>> ArchiveObjectsChanged;
        event Action OnPause;
        event Action OnPlayBackward;
        event Action OnPlayForward;
        event Action<long> CurrentArchiveTimeChanged;

        bool IsLprMode { get; set; }
        bool Synchronized { get; set; }
        bool JumpGaps { get; set; }
        float Speed { get; set; }
        long CurrentArchiveTime { get; set; }
        long SelectedCamID { get; }
        bool IsPlaying { get; }

        IGridObjectManager GetGridObjectManager();
        void Goto(GotoMode mode, long time);
        void Pause();
        void StartPlayForward();
        void StartPlayBackward();
        void StepForward();
        void StepBackward();
        void UpdateTimeranges();
        void AlarmForward();
        bool AreRangesAvailable(Guid installationID, long id);
        void SetTimeForSlowDevice(long time, long id);
        void Dispose();
    }
}
