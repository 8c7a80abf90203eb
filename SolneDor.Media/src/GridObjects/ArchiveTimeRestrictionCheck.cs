/*
 * Decides whether a user may view archive content at a timestamp, and moves seek targets out of
 * restricted spans. Both checks come from the restriction provider: an archive age limit for the
 * token, and a list of restricted time spans for the entity. Without a provider, as when the
 * installation is not found, every time is allowed and no time is moved.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SolneDor.Base;
using SolneDor.BusinessLogic;
using SolneDor.BusinessLogic.JwtToken;

namespace SolneDor.Media.GridObjects
{
    public class ArchiveTimeRestrictionCheck : IArchiveTimeRestrictionCheck
    {
        private readonly LightweightEntity _entity;
        private readonly ITimeService _timeService;
        private readonly IRestrictionProvider _restrictionProvider;

        /// <summary>
        /// Uses the current clock and a provider built from the installation's auth agent.
        /// </summary>
        public ArchiveTimeRestrictionCheck(LightweightEntity entity)
        {
            _entity = entity ?? throw new ArgumentNullException(nameof(entity));
            _timeService = new DefaultTimeService();

            var installation = SolneDor.BusinessLogic.InstallationManager.GetInstance().GetInstallation(entity.InstallationID);
            if (installation != null)
            {
                _restrictionProvider = new UserRestrictionProvider(installation.AuthAgent);
            }
        }

        /// <summary>
        /// Lets the clock and provider be supplied; a null provider allows every time.
        /// </summary>
        public ArchiveTimeRestrictionCheck(ITimeService timeService, IRestrictionProvider restrictionProvider, LightweightEntity entity)
        {
            _entity = entity ?? throw new ArgumentNullException(nameof(entity));
            _timeService = timeService;
            _restrictionProvider = restrictionProvider;
        }

        public bool IsAllowed(IToken token, long timestamp)
        {
            if (!IsTimeInLimitedArchiveAccess(token, timestamp))
            {
                return false;
            }

            return IsTimeNotRestricted(token, timestamp); 
        }

        /// <summary>
        /// Here a timestamp on a span boundary counts as inside the span, unlike in IsAllowed. The
        /// spans are looked up for the passed entityId rather than the constructor's entity.
        /// </summary>
        public long GetTimeWithConsideredRestriction(IToken token, long entityId, GotoMode mode, long timestamp)
        {
            var restrictedEntity = _restrictionProvider?.GetRestrictedEntity(token, entityId);
            if (restrictedEntity == null)
            {
                return timestamp;
            }

            foreach ((var start, var end) in restrictedEntity.Ranges)
            {
                if (start <= timestamp && timestamp <= end)
                {
                    switch (mode)
                    {
                        case GotoMode.Fastforward:
                            return GetEndOfRestriction(restrictedEntity.Ranges, timestamp);
                        case GotoMode.Rewind:
                            return GetStartOfRestriction(restrictedEntity.Ranges, timestamp);
                        default:
                            return timestamp;
                    }
                }
            }
            return timestamp;
        }

        /// <summary>
        /// A limit of zero or less means no age limit. Otherwise, with a limit of 100 and now at
        /// 1000, timestamp 900 is refused at age 100, and 901 is allowed.
        /// </summary>
        private bool IsTimeInLimitedArchiveAccess(IToken token, long timestamp)
        {
            if (_restrictionProvider != null)
            {
                var archiveAccessLimit = _restrictionProvider.GetArchiveAccessLimit(token);
                if (archiveAccessLimit > 0)
                {
                    if (_timeService.Now.DateTimeToLong() - timestamp >= archiveAccessLimit)
                    {
                        return false;
                    }
                }
            }

            return true;
        }

        /// <summary>
        /// The test is strict, so a timestamp equal to a span's start or end passes.
        /// </summary>
        private bool IsTimeNotRestricted(IToken token, long timestamp)
        {
            var restrictedEntity = _restrictionProvider?.GetRestrictedEntity(token, _entity.ID);
            if (restrictedEntity == null)
            {
                return true;
            }

            foreach ((var start, var end) in restrictedEntity.Ranges)
            {
                if (start < timestamp && timestamp < end)
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Walks the spans by start, chaining any that begin at or before the current end, and
        /// returns one past the last end. Spans (10,20), (15,30), (40,50) with timestamp 12 give
        /// 21, then 31, then stop at 40, returning 31.
        /// </summary>
        private static long GetEndOfRestriction(IEnumerable<Tuple<long, long>> restrictedRanges, long timestamp)
        {
            var ordered = restrictedRanges.OrderBy(r => r.Item1);
            var largestEnd = timestamp;
            foreach ((var start, var end) in ordered)
            {
                if (start > largestEnd)
                {
                    break;
                }

                if (end >= largestEnd)
                {
                    largestEnd = end + 1;
                }
            }

            return largestEnd;
        }

        /// <summary>
        /// Mirrors the end search: spans are taken by descending end, and each start reached moves
        /// the result to one before it. With the same spans and timestamp 25, (40,50) does not
        /// reach below 25, (15,30) gives 14 and (10,20) gives 9.
        /// </summary>
        private static long GetStartOfRestriction(IEnumerable<Tuple<long, long>> restrictedRanges, long timestamp)
        {
            var ordered = restrictedRanges.OrderByDescending(r => r.Item2);
            var smallestStart = timestamp;
            foreach (var (start, end) in ordered)
            {
                if (end < smallestStart)
                {
                    break;
                }

                if (start <= smallestStart)
                {
                    smallestStart = start - 1;
                }
            }

            return smallestStart;
        }
    }
}
