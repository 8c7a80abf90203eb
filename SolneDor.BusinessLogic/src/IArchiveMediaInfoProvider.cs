/*
 * Looks up the archive media info of one entity in a given installation.
 */
using System;

namespace SolneDor.BusinessLogic
{
	public interface IArchiveMediaInfoProvider
	{
		IArchiveMediaInfo Get(Guid installationId, long entityId);
	}
}
