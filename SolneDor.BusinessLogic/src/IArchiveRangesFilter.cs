/*
 * Internal step that turns unfiltered archive ranges into a list limited by the archive
 * restriction tied to a token.
 */
using System.Collections.Generic;
using SolneDor.Base;
using SolneDor.BusinessLogic.JwtToken;

namespace SolneDor.BusinessLogic
{
	internal interface IArchiveRangesFilter
	{
		List<Range> ApplyArchiveRestriction(IToken token, IEnumerable<Range> unfilteredRanges);
	}
}
