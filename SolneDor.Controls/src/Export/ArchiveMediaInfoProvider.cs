/*
 * Chooses the media info source for a camera: the offline sequence from MultiSequence when the
 * installation's facade is in offline mode, otherwise a new MediaSourceAgent.
 */
using System;
using SolneDor.BusinessLogic;
using SolneDor.Controls.Archive;
using ViewerCore = SolneDor.BusinessLogic.ViewerCore;

namespace SolneDor.Controls.Export
{
	public class ArchiveMediaInfoProvider : IArchiveMediaInfoProvider
	{
		public IArchiveMediaInfo Get(Guid installationId, long entityId)
		{
			if (InstallationManager.GetInstance().GetInstallationFacade(installationId).IsOfflineMode)
				return ViewerCore.MultiSequence.GetOfflineSequence(entityId);
			else
				return new MediaSourceAgent(installationId, entityId);
		}
	}
}
