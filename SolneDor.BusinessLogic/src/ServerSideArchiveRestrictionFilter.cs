/*
 * Implements the archive range filter as a pass-through: the token is ignored and the ranges come
 * back unchanged in a new list.
 */
using System.Collections.Generic;
using System.ServiceModel;
using SolneDor.Base;
using System;
using System.Linq;
using SolneDor.BusinessLogic.JwtToken;

namespace SolneDor.BusinessLogic
{
	internal class ServerSideArchiveRestrictionFilter : IArchiveRangesFilter
	{
		public List<Base.Range> ApplyArchiveRestriction(IToken token, IEnumerable<Base.Range> unfilteredRanges)
			=> unfilteredRanges.ToList();
	}
}
