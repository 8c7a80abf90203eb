/*
 * Declares the controller that drives archive playback across grid objects. It keeps the current
 * and next archive time, a speed, sync and gap-jump flags, time ranges keyed by long in States,
 * and play, pause, step and goto commands. CurrentArchiveTimeChanged reports new times as a long.
 * Two members are marked Obsolete, so using them raises a compiler warning. The
 * GetArchiveMediaInfo overload that takes an installation and an entity ID is the remaining
 * lookup.
 */
using SolneDor.BusinessLogic;
using SolneDor.Base;
using System;
using System.Collections.Generic;

namespace SolneDor.Controls
{


    public interface IArchiveController
    {

        bool IsLprMode { get; set; }
        void TrimCaches();

        bool Synchronized { get; set; }

        void Dispose();

        void OnTimeChangedFromUi(ArchiveGridObject gridObject, GotoMode mode, long time);

        IDictionary<long, Range> States { get; }

        bool JumpGaps { get; set; }

        float Speed { get; set; }

        [Obsolete]
        event Action<long> SelectedCameraChanged;

        event Action<long> CurrentArchiveTimeChanged;

        long CurrentArchiveTime { get; set; }
        long CurrentArchiveTimeNext { get; set; }

        GridObjectManager GetGridObjectManager();

        long SelectedCamID { get; }

        [Obsolete]
        ArchiveMediaInfo GetArchiveMediaInfo(ArchiveGridObject gridObject);

        ArchiveMediaInfo GetArchiveMediaInfo(Guid installationID, long entityID);

        bool IsPlaying { get; }

        void Goto(GotoMode mode, long time);

        void Pause();
        void StartPlayForward();
        void StartPlayBackward();

        void StepForward();

        void StepBackward();

        void BeginUpdateTimeranges();

        void UpdateTimeranges();

        void AlarmForward();

        void SetTimeForSlowDevice(long time, long id);

        bool AreRangesAvailable(Guid installationID, long id);

        void VisibleCamerasChanged();

    }

}
