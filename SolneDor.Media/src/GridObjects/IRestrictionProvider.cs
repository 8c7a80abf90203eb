using SolneDor.BusinessLogic;
using SolneDor.Base;
using SolneDor.BusinessLogic.JwtToken;

namespace SolneDor.Media.GridObjects
{
    public interface IRestrictionProvider
    {
        /// <summary>
        /// Returns the archive access limit in seconds.
        /// The limit is the current time minus allowed seconds to play back.
        /// <para>-1 means that there is no limit.</para>
        /// </summary>    
        long GetArchiveAccessLimit(IToken token);

        /// <summary>
        /// Checks rights or/and restrictions for the specific entity
        /// </summary> 
        RestrictedEntity GetRestrictedEntity(IToken token, long entityId);
    }
}
