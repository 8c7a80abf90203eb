/*
 * Extends IArchivePlayerUI with what a host uses to drive archive playback: the proxies to show,
 * sync, gap-jump and speed settings, and pause or play commands.
 */
using SolneDor.BusinessLogic;
using System.Collections.Generic;

namespace SolneDor.Controls
{
    public interface ArchivePlayerUI : IArchivePlayerUI
    {
        void SelectedGridObjectChanged();

        void Update(IList<ArchiveProxy> archiveObjects);

        bool Synchronized { get; set; }

        bool JumpGaps { get; set; }

        float PlaybackSpeed { get; set; }

        void OnPause();

        void OnPlayBackward();

        void OnPlayForward();

        GridObjectManager GetGridObjectManager();
    }
}
