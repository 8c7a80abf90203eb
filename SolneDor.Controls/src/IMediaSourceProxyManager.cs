/*
 * Looks up ArchiveMediaInfo by installation and ID or by grid object; RangesUpdated is a plain
 * settable delegate, so assigning it replaces the previous callback.
 */
using SolneDor.BusinessLogic;
using System;
using System.Collections.Generic;

namespace SolneDor.Controls
{
    public interface IMediaSourceProxyManager : IDisposable
    {
        Action<ArchiveMediaInfo> RangesUpdated { set; get; }

        void UpdateAll();

        void Clear();

        void ClearExceptList(List<ArchiveGridObject> list);

        void SetTimeForSlowDevice(long time, long id);

        ArchiveMediaInfo Get(Guid installationID, long id);

        ArchiveMediaInfo Get(ArchiveGridObject gridObject);

    }
}
