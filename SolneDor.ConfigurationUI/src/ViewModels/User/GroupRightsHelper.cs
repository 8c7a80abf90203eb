/*
 * Decides whether a group membership checkbox may be changed; the result is the enabled flag for
 * each GroupViewModel on a user's page and each UserViewModel on a group's page. The checks run in
 * order and the first match wins. So group 1022 stays locked for a current user who is not an
 * admin, even when it is one of their own groups.
 */
using System;
using System.Linq;
using SolneDor.BusinessLogic;
using SolneDor.BusinessLogic.HeavyweightEntities;
using SolneDor.Base;
using HeavyweightEntities = SolneDor.BusinessLogic.HeavyweightEntities;

namespace SolneDor.ConfigurationUI.ViewModels.User
{
    // The entity types, not the configuration pages' namespaces of the same names.
    using Group = SolneDor.BusinessLogic.HeavyweightEntities.Group;

    public static class GroupRightsHelper
    {
        public static bool IsGroupSelectedEnabled(Group group, HeavyweightEntities.User userToBeConfigured, IAuthorizationAgent authAgent)
        {
            if (IsAdministratorGroupButCurrentUserNoAdmin(group, authAgent))
                return false;

            // Even an admin cannot change whether user 1001 belongs to group 1022.
            if (userToBeConfigured.ID == 1001L && group.ID == 1022L)
                return false;

            if (IsGroupOfCurrentUser(group, authAgent))
                return true;

            if (authAgent.CurrentUserIsAdmin)
                return true;

            // A group without admin-type rights passes, since TrueForAll on an empty list is true.
            if (!group.Rights.FindAll(r => RightTypeExtensions.AdminRights.Contains(r.Type)).TrueForAll(e => authAgent.GetAllValidRightTypesForCurrentUser().Contains(e.Type)))
                return false;

            return true;
        }

        private static bool IsGroupOfCurrentUser(Group group, IAuthorizationAgent authAgent)
        {
            return authAgent.GroupIDsOfCurrentUser.Contains(group.ID);
        }

        private static bool IsAdministratorGroupButCurrentUserNoAdmin(Group group, IAuthorizationAgent authAgent)
        {
            return group.ID == 1022L && !authAgent.CurrentUserIsAdmin;
        }
    }
}
