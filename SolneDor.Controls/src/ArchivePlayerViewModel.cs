/*
 * Describes the view model behind the archive player. It holds the visible media sources as an
 * observable collection with its own change event, and tracks the selected source and its current
 * time. It also forwards playback, stepping, goto and export requests. Dispose is declared
 * directly on the interface rather than inherited from IDisposable.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using SolneDor.Controls.ViewModels.ArchiveMode;
using SolneDor.Media.GridObjects;

namespace SolneDor.Controls
{
    public interface ArchivePlayerViewModel : IArchivePlayerViewModel
    {
        event EventHandler VisibleMediaSourcesChanged;

        ObservableCollection<IArchiveMediaSourceViewModel> VisibleMediaSources { get; }

        IArchiveMediaSourceViewModel SelectedMediaSource { get; }

        long SelectedMediaSourceCurrentMediaTime { get; }

        void Dispose();

        float Speed { get; set; }

        bool IsPlayForward { get; }

        bool JumpGaps { get; set; }

        bool Synchronized { get; set; }

        bool IsPlayBackward { get; }

        bool IsPause { get; }

        void Pause();

        void PlayForward();

        void SingleStepForward();

        void PlayBackward();

        void SingleStepBackward();

        void StartAviExport();


        /// <summary>
        /// Takes IArchiveGridObject items, whereas ArchivePlayerUI.Update takes ArchiveProxy items.
        /// </summary>
        void Update(IList<IArchiveGridObject> archiveObjects);

        void Goto(long time);

        void SelectedGridObjectChanged();

        bool IsSetSelectedRangeEnabledResult { get; set; }

        /// <summary>
        /// Exports the selected range as video; the export status list refreshes it when exports come and go.
        /// </summary>
        SolneDor.Base.RelayCommand VideoDataExportCommand { get; }
    }
}
