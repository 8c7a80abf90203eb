using SolneDor.Base;
using SolneDor.BusinessLogic.JwtToken;
using System.Collections.Generic;

namespace SolneDor.Media.GridObjects
{
    internal class NoRestrictionProvider : IRestrictionProvider
    {
        /// <summary>
        /// -1 stands for no archive access limit.
        /// </summary>
        public long GetArchiveAccessLimit(IToken token)
        {
            // There's no restriction known to us.
            return -1;
        }

        /// <summary>
        /// Returns an empty list of restricted ranges and null for the last argument, meaning
        /// nothing is restricted.
        /// </summary>
        public RestrictedEntity GetRestrictedEntity(IToken token, long entityId)
        {
            // There's no restriction known to us.
            return new RestrictedEntity(entityId, new List<System.Tuple<long, long>>(), null);
        }
    }
}
