/*
 * Picks the archive media source for an entity. When the installation is in offline mode it
 * returns the offline sequence for that entity. Otherwise it returns a MediaSourceAgent wrapped
 * together with the installation's token agent.
 */
using System;
using SolneDor.BusinessLogic;
using SolneDor.BusinessLogic.ViewerCore;

namespace SolneDor.VersatileApplicationBase.AVExport
{
    public class ArchiveMediaInfoProvider : IArchiveMediaInfoProvider
    {
        public IArchiveMediaInfo Get(Guid installationId, long entityId)
        {
            IInstallationFacade installationFacade =
                InstallationManager.GetInstance().GetInstallationFacade(installationId);
            if (installationFacade.IsOfflineMode)
            {
                return MultiSequence.GetOfflineSequence(entityId);
            }
            return new MediaSourceAgentWrapper(new MediaSourceAgent(installationId, entityId), installationFacade.TokenAgent);
        }
    }
}
