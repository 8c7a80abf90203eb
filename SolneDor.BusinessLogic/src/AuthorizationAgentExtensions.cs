using System;
using System.Collections.Generic;
using System.Linq;
using SolneDor.Base;
using SolneDor.Base.Cryptography;
using SolneDor.BusinessLogic.HeavyweightEntities;

namespace SolneDor.BusinessLogic
{
    /// <summary>
    /// Log-in and password change with plain passwords: each password is hashed with the installation's salt (SHA-512
    /// of salt and password, as hex) as the crypto agent hashes them, and handed to the hashed-password calls. And the
    /// settings of a user (or of the groups of a directory user) that the agent keeps.
    /// </summary>
    public static class AuthorizationAgentExtensions
    {
        /// <summary>The user's ID and token when the user name and passwords are right.</summary>
        public static MethodResult<Tuple<long, byte[]>> IsAuthorizedWithPlainPass(this IAuthorizationAgent agent, string userName, string password,
            string password2, string salt, VmsTimeout timeout) =>
            agent.IsAuthenticatedWithHashedPass(userName, Hash(salt, password), Hash(salt, password2), timeout);

        public static Error SetPasswordWithPlainPass(this IAuthorizationAgent agent, long userID, string password, string password2, string salt,
            bool updateUserEntity, byte[] token, VmsTimeout timeout) =>
            agent.SetPasswordWithHashedPass(userID, Hash(salt, password), Hash(salt, password2), updateUserEntity, token, timeout);

        /// <summary>Sets the password without a token.</summary>
        public static Error SetPasswordWithPlainPass(this IAuthorizationAgent agent, long userID, string password, string password2, string salt,
            bool updateUserEntity = false, VmsTimeout timeout = null) =>
            agent.SetPasswordWithPlainPass(userID, password, password2, salt, updateUserEntity, null, timeout);

        /// <summary>Checks the passwords of the logged-in directory user again, the way the login does.</summary>
        public static Error IsAuthorized(this IInstallationFacade installation, string password, string password2)
        {
            var loginInfo = new ClientLoginInfo
            {
                User = installation.AuthAgent.CurrentUserActiveDirectoryName, Password = password, Password2 = password2,
                UseActiveDirectory = true, InstallationID = installation.InstallationID
            };
            loginInfo.TryParseActiveDirectoryServerFromUsername();
            return installation.IsAuthorized(loginInfo).Result;
        }

        /// <summary>Whether the user must comment an access to the archive.</summary>
        public static bool CommentNecessaryForArchiveMode(this IAuthorizationAgent agent, long userID) =>
            agent.GetUser(userID)?.CommentNecessaryForArchiveMode ?? false;

        /// <summary>Whether one of the groups must comment an access to the archive.</summary>
        public static bool CommentNecessaryForArchiveMode(this IAuthorizationAgent agent, IEnumerable<Group> groups) =>
            groups?.Any(group => group.CommentNecessaryForArchiveMode) ?? false;

        /// <summary>The logged-in user, or one of the user's groups, must give a comment before entering archive mode.</summary>
        public static bool CurrentUserCommentNecessaryForArchiveMode(this IAuthorizationAgent agent) =>
            agent.CommentNecessaryForArchiveMode(agent.CurrentUserID) ||
            agent.CommentNecessaryForArchiveMode(agent.GroupIDsOfCurrentUser?.Select(agent.GetGroup).Where(group => group != null));

        public static bool CanManuallyRecord(this IAuthorizationAgent agent, long userID) =>
            agent.GetUser(userID)?.CanManuallyRecord ?? false;

        /// <summary>
        /// Whether the current user may configure in the branch: an administrator may, and so may a user with a
        /// configuration right (the blocks of three from 100 to 372, as HasCurrentUserAnyConfigurationRights counts
        /// them) on the branch or on an entity in it.
        /// </summary>
        public static bool HasCurrentUserConfigurationRightsOnBranch(this IAuthorizationAgent agent, long branchID) =>
            agent.CurrentUserIsAdmin || (agent.GetAllValidRightsForCurrentUser()?.Any(right =>
                (long)right.Type >= 100 && (long)right.Type <= 372 && (long)right.Type % 10 <= 2 &&
                (right.EntityID == branchID || InstallationManager.GetLightweightEntity(agent.InstallationID, right.EntityID)?.GetBranchID() == branchID)) ?? false);

        /// <summary>The same for a branch entity, through the authorization agent of its installation.</summary>
        public static bool HasCurrentUserConfigurationRightsOnBranch(this LightweightEntity branch) =>
            InstallationManager.GetInstance().GetInstallationFacade(branch.InstallationID)?.AuthAgent.HasCurrentUserConfigurationRightsOnBranch(branch.ID) ?? false;

        /// <summary>Null for a password that is not given.</summary>
        private static string Hash(string salt, string password) =>
            string.IsNullOrEmpty(password) ? null : StringUtils.ByteArrayToStringHex(new Sha512Algorithm().CalculateHash(salt + password));
    }
}
