/*
 * Hides archive ranges older than a per-user limit counted back from now. The limit comes from the
 * token if one is given, otherwise from the current user. Admins and limits of zero or less get
 * every range back unchanged. Otherwise ranges ending before the cutoff are dropped, and the first
 * remaining range is clipped to start at the cutoff.
 */
using System.Collections.Generic;
using System.Linq;
using SolneDor.Base;
using SolneDor.BusinessLogic.JwtToken;

namespace SolneDor.BusinessLogic
{
    internal class ArchiveRangesFilter : IArchiveRangesFilter
    {
        private readonly IAuthorizationAgent _authorizationAgent;
        private readonly ITimeService _timeService;

        internal ArchiveRangesFilter(IAuthorizationAgent authorizationAgent, ITimeService timeService)
        {
            _authorizationAgent = authorizationAgent;
            _timeService = timeService;
        }

        public List<Range> ApplyArchiveRestriction(IToken token, IEnumerable<Range> unfilteredRanges)
        {
            var absoluteTimeRestriction = token != null
                                              ? _authorizationAgent.GetArchiveRestriction(token)
                                              : _authorizationAgent.GetCurrentUserArchiveRestriction();
            // Admin status is checked on the current user even when a token is passed.
            if (_authorizationAgent.CurrentUserIsAdmin) absoluteTimeRestriction = -1;
            
            if (absoluteTimeRestriction <= 0)
            {
                return unfilteredRanges.ToList();
            }
            // For example, now = 1000 and a limit of 300 give a cutoff of 700. Ranges 100–500,
            // 600–900 and 950–(-1) become 700–900 and 950–(-1).
            var timestampFromXAgo = TimeConversion.DateTimeToLong(_timeService.Now) - absoluteTimeRestriction;
            return ApplyAbsoluteTimeRestriction(timestampFromXAgo, unfilteredRanges);
        }

        private List<Range> ApplyAbsoluteTimeRestriction(long absoluteTimeRestriction, IEnumerable<Range> unfilteredRanges)
        {
            // A negative Stop counts as still open and is always kept.
            var filteredRange = unfilteredRanges.Where(r => r.Stop < 0 || r.Stop >= absoluteTimeRestriction).ToList();
            var firstRange = filteredRange.FirstOrDefault();
            // Only the first remaining range is checked, so the clipping is complete only when the
            // input is ordered by start.
            if (filteredRange.Count > 0 && firstRange.Start < absoluteTimeRestriction)
            {
                // The replacement is built with true as its recording flag and no Tag copied from
                // the original.
                var newRange = new Range(firstRange.InstallationID, firstRange.ID, true, absoluteTimeRestriction, firstRange.Stop);
                filteredRange.RemoveAt(0);
                filteredRange.Insert(0, newRange);
            }
            return filteredRange;
        }
    }
}
