/*
 * Declares what an archive playback controller offers: play, pause, stepping and goto by time,
 * playback speed, gap jumping and synchronisation flags, camera selection and time changes
 * reported as events, time ranges per id, and media information lookups.
 */
using System;
using System.Collections.Generic;
using SolneDor.BusinessLogic;
using SolneDor.Base;
using System.Windows;
using SolneDor.Base.Helper;
using SolneDor.BusinessLogic.ClientObjects;
using SolneDor.Media;
using SolneDor.ImageResources.Camera;

namespace SolneDor.Controls
{
    public interface ArchiveController
    {
        bool IsLprMode { get; set; }

        void TrimCaches();

        bool Synchronized { get; set; }

        void Dispose();

        void OnTimeChangedFromUI(ArchiveGridObject gridObject, GotoMode mode, long time);

        /// <summary>
        /// Maps a long id to a Range; the interface does not fix how entries are filled.
        /// </summary>
        IDictionary<long, Range> States { get; }

        bool JumpGaps { get; set; }

        float Speed { get; set; }

        event Action<long> SelectedCameraChanged;

        event Action<long> CurrentArchiveTimeChanged;

        long CurrentArchiveTime { get; set; }

        long CurrentArchiveTimeNext { get; set; }

        GridObjectManager GetGridObjectManager();

        long SelectedCamID { get; }

        ArchiveMediaInfo GetArchiveMediaInfo(ArchiveGridObject gridObject);

        /// <summary>
        /// Overload that finds the media by installation Guid and entity id rather than by a grid
        /// object.
        /// </summary>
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
    }
}
