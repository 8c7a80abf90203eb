/*
 * Contract for a result list bound to one entity. It takes results as media frames and deletes
 * them with or without asking first. It sends a chosen time to an archive-jump callback.
 */
using System;
using System.Collections.Generic;
using SolneDor.Base;
using SolneDor.BusinessLogic;

namespace SolneDor.Controls.ViewModels.ISearch
{
    public interface IISearchResultListViewModel
    {
        bool SuppressAskForDeletionOnce { get; set; }

        bool SuppressAskForDeletionAndNoResultDeletionOnce { get; set; }

        /// <summary>
        /// A settable Action, so assigning it replaces any earlier handler rather than adding one.
        /// </summary>
        Action<long> JumpToTimeInArchive { set; get; }

        LightweightEntity Entity { get; set; }

        void AskAndDeleteResults();
        void DeleteResults();
        void SetResults(List<MediaFrame> results);
    }
}
