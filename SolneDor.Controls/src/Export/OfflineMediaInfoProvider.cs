/*
 * Supplies archive media info for export as the offline sequence looked up by entity id;
 * installationId is not used.
 */
using SolneDor.BusinessLogic;
using SolneDor.BusinessLogic.ViewerCore;
using System;

namespace SolneDor.Controls.Export
{
    public class OfflineMediaInfoProvider : IArchiveMediaInfoProvider
    {
        public IArchiveMediaInfo Get(Guid installationId, long entityId)
        {
            return MultiSequence.GetOfflineSequence(entityId);
        }
    }
}
