/*
 * Decides group membership from the token. User ID 1001 always passes. Otherwise group IDs come
 * from the token's Active Directory list if it has any, or else from the groups whose Users
 * contain the user, and the check passes when those IDs include 1022.
 */
using System.Collections.Generic;
using System.Linq;
using SolneDor.BusinessLogic.JwtToken;

namespace SolneDor.BusinessLogic
{
    /// <summary>
    /// Contains logic for validating a user's permissions. 
    /// </summary>
    public class UserCheck
    {
        public bool IsMemberOfAdministratorsGroup(IToken token, IEnumerable<HeavyweightEntities.Group> allGroups)
        {
            if (token.Payload.UserId == 1001)
            {
                return true;
            }

            // A non-empty Active Directory list wins outright, and allGroups is then not read at
            // all.
            var userGroupIds = token.Payload.ActiveDirectoryGroupIds.Any()
                              ? token.Payload.ActiveDirectoryGroupIds
                              : allGroups.Where(g => g.Users.Contains(token.Payload.UserId)).Select(g => g.ID).ToList();

            return userGroupIds.Contains(1022);
        }
    }
}
