/*
 * Declares the contract for the view model of one archived media source on a timeline: the
 * source's entity and proxy, its full, visible and selected media time bounds, its recorded range
 * lists and bookmarks, and its playback controls. Each range list and the bookmarks have their own
 * change event that carries the view model, so a listener can reread only the list that changed.
 * The enum lists reasons that a current archive time can change.
 */
using SolneDor.Base;
using SolneDor.BusinessLogic;
using System;
using System.Collections.Generic;
using System.Runtime.Remoting.Messaging;
using System.Windows.Controls;
using Error = SolneDor.Base.Error;

namespace SolneDor.Controls
{
    public enum CurrentArchiveTimeChangedReason
    {
        CURRENT_ARCHIVE_TIME_SET_BY_USER,
        CURRENT_ARCHIVE_TIME_NEXT_SET_BY_BVI,
        VISIBLE_CAMERAS_CHANGED,
        SELECTED_CHANGED_FROM_GRIDOBJECT_MANAGER,
        ON_TIME_CHANGED_FROM_GRIDOBJECT_PAUSED,
        ON_TIME_CHANGED_FROM_GRIDOBJECT_PLAYING,
        NEW_GOTO_REQUESTED_BY_USER
    }

    public interface ArchiveMediaSourceViewModel : IDisposable
    {
        LightweightEntity Entity { get; }

        ArchiveProxy Proxy { get; }

        bool Selected { get; set; }

        event Action<Range, Range> SelectedRangeMoved;

        event Action<int, ArchiveMediaSourceViewModel> ZoomChanged;

        event Action<ArchiveMediaSourceViewModel, bool> TimeChangedByUI;


        /// <summary>
        /// Unlike the other events, this one passes a grid object and a long time rather than this
        /// view model.
        /// </summary>
        event Action<ArchiveGridObject, long> TimeChanged;

        /// <summary>
        /// Has a setter, so callers can move the current time directly as well as through Goto.
        /// </summary>
        long CurrentMediaTime { get; set; }

        long StartMediaTime { get; }

        long StopMediaTime { get; }

        long StartVisibleMediaTime { get; }

        long StopVisibleMediaTime { get; }

        long StartSelectedRangeTime { get; set; }

        long StopSelectedRangeTime { get; set; }

        event Action<ArchiveMediaSourceViewModel> NormalRangesChanged;
        List<Range> NormalRanges { get; }

        event Action<ArchiveMediaSourceViewModel> AlarmRangesChanged;
        List<Range> AlarmRanges { get; }

        event Action<ArchiveMediaSourceViewModel> CumulatedRangesChanged;
        List<Range> CumulatedRanges { get; }

        event Action<ArchiveMediaSourceViewModel> BookmarksChanged;
        List<Bookmark> Bookmarks { get; }

        float Speed { get; set; }

        bool IsPlayForward { get; }

        bool IsPlayBackward { get; }

        bool IsPause { get; }

        int MaxPlayForwardSpeed { get; }

        int MaxPlayBackwardSpeed { get; }

        void Pause();

        void PlayForward();

        void SingleStepForward();


        void PlayBackward();

        void SingleStepBackward();


        void Goto(long time);

        void SetSelectedRange();
        void SetSelectedRange(long from, long till);

        void SelectedGridObjectChanged();

        void ZoomIn();

        void ZoomOut();

        void UpdateMediaTimes(long time);

        /// <summary>
        /// Accepts any enumerable of ranges, so callers can pass a list, an array or a query.
        /// </summary>
        void SetSelectedRanges(IEnumerable<Range> ranges);

        RecordingsPanelWPF RecordingsPanel { get;}
    }
}
