/*
 * Rebuilds the archive time restrictions for one entity from the restricted-entity record that the
 * auth agent returns.
 */
using System.Collections.Generic;
using SolneDor.Base;
using SolneDor.BusinessLogic.Archive;

namespace SolneDor.BusinessLogic
{
	public class RestrictionHandler
	{
		private readonly MediaSourceAgent _mediaSourceAgent;
		public List<IArchiveRestriction> Restrictions { get; } = new List<IArchiveRestriction>();

		public RestrictionHandler(MediaSourceAgent mediaSourceAgent)
		{
			_mediaSourceAgent = mediaSourceAgent;
		}

		internal void SetRestriction(long entityID)
		{
			// With no token, or with no entity found below, the method returns early and the
			// previous Restrictions are kept.
			if (_mediaSourceAgent.Token == null)
			{
				return;
			}

			RestrictedEntity entity = _mediaSourceAgent.InstallationFacade?.AuthAgent?.GetRestrictedEntity(_mediaSourceAgent.Token, entityID);
			if (entity == null)
			{
				return;
			}

			// Clearing first stops restrictions from an earlier entity from piling up.
			Restrictions.Clear();
			foreach (var item in entity.Ranges)
			{
				Restrictions.Add(new ArchiveTimeRestriction(item.Item1, item.Item2));
			}
		}


	}
}
