/*
 * Contract for one media source on the archive timeline, plus a factory that builds one per
 * archive grid object. A source exposes its entity, name and selection state, and several time
 * values: current frame and target, full media span, visible span, absolute bounds and the
 * selected range. It also carries cumulated ranges, bookmarks and the grid object, ruler and
 * recordings panels it draws into. Listeners learn of range moves, zoom changes, range updates,
 * selection and time jumps through events. The caller sets selected and coloured ranges, zooms and
 * removes the source.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;

using GalaSoft.MvvmLight;

using SolneDor.BusinessLogic;
using SolneDor.Media;
using SolneDor.Base;
using SolneDor.Controls.ArchiveMode;
using SolneDor.Controls.Helpers;
using SolneDor.Controls.ViewModels.Click2Track;
using SolneDor.Controls.ViewModels.Configuration;
using SolneDor.Media.GridObjects;

using DevExpress.Data.Helpers;

namespace SolneDor.Controls.ViewModels.ArchiveMode
{
    public interface IArchiveMediaSourceViewModel : IDisposable
    {
        LightweightEntity Entity { get; }
        string Name { get; }
        bool Selected { get; set; }

        /// <summary>
        /// Only the target time is writable here; the current frame time is read-only, so moving
        /// the playhead goes through CurrentTargetTime.
        /// </summary>
        long CurrentFrameTime { get; }
        long CurrentTargetTime { get; set; }
        long StartMediaTime { get; }
        long StopMediaTime { get; }
        long StartVisibleMediaTime { get; }
        long StopVisibleMediaTime { get; }

        long AbsoluteStartTime { get; set; }
        long AbsoluteEndTime { get; set; }

        long StartSelectedRangeTime { get; set; }
        long StopSelectedRangeTime { get; set; }

        List<Range> CumulatedRanges { get; }
        List<Bookmark> Bookmarks { get; }
        IArchiveGridObject ArchiveGridObject { get; }
        GridPosition GridPosition { get; }
        RulerPanel RulerPanel { get; }
        RecordingsPanel RecordingsPanel { get; }

        event Action<Range, Range> SelectedRangeMoved;
        event Action<int, IArchiveMediaSourceViewModel> ZoomChanged;
        event Action<IArchiveMediaSourceViewModel> CumulatedRangesChanged;
        event Action<IArchiveMediaSourceViewModel> SelectedChanged;
        event Action<long, IArchiveMediaSourceViewModel, long> GotoTime;
        event Action<bool, IArchiveGridObject> IsInRangeChanged;

        void SetSelectedRange();
        void SetSelectedRanges(IEnumerable<Range> ranges);
        void SetSelectedRange(long from, long till);
        void SetColoredRanges(IEnumerable<Range> ranges);
        void ClearColoredRanges();
        void Zoom(int delta);
        void ZoomIn();
        void ZoomOut();
        RelayCommand RemoveCommand { get; }
        bool RemoveAvailable { get; }
    }

    public interface IArchiveMediaSourceViewModelFactory
    {
        /// <summary>
        /// The dispatcher wrapper is handed over together with the grid object, so each created
        /// source gets it at construction.
        /// </summary>
        IArchiveMediaSourceViewModel Create(IArchiveGridObject archiveGridObject, IDispatcherWrapper dispatcherWrapper);
    }
}
