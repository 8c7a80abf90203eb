/*
 * Applies no archive time restriction: every timestamp is allowed for any token, and the requested
 * timestamp is returned unchanged whatever the entity or goto mode.
 */
using SolneDor.Base;
using SolneDor.BusinessLogic.JwtToken;

namespace SolneDor.Media.GridObjects
{
    internal sealed class ServerSideArchiveTimeRestrictionCheck : IArchiveTimeRestrictionCheck
    {
        public bool IsAllowed(IToken token, long timestamp)
        {
            return true;
        }

        public long GetTimeWithConsideredRestriction(IToken token, long entityId, GotoMode mode, long timestamp)
        {
            return timestamp;
        }
    }
}
