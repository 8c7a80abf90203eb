using System;
using System.Collections.Generic;
using SolneDor.BusinessLogic.HeavyweightEntities;

namespace SolneDor.BusinessLogic
{
    /// <summary>
    /// What a client logs in with: the core server's address, the user and passwords, and the callbacks through which the
    /// installation asks the user to choose a profile or to change an expired password.
    /// </summary>
    public class ClientLoginInfo
    {
        public string Host;

        public int Port = new SolneDor.Base.ServerAddress().Port;

        public string User;

        public string Password;

        public string Password2;

        public string Comment;

        public bool UseActiveDirectory;

        public string ActiveDirectoryServer;

        public bool UseNat;

        public long? PreferredCoreID;

        public string PreferredCoreHost;

        /// <summary>
        /// Set once the installation is known, so that the password-change callback can name it.
        /// </summary>
        public Guid InstallationID;

        public Func<bool> ChangePassword;

        public Func<List<Profile>, Profile> GetProfile;

        /// <summary>Asks the user for the password of the installation's backup; true when it was set.</summary>
        public Func<bool> SetBackupPassword;

        /// <summary>Tells the user that the installation's backup folder can't be used.</summary>
        public Action<HeavyweightEvent> HandleBackupFolderUnusable;

        /// <summary>
        /// Takes the Active Directory domain from a user given as "DOMAIN\user" or "user@domain", leaving the plain user name.
        /// </summary>
        public void TryParseActiveDirectoryServerFromUsername()
        {
            if (!UseActiveDirectory || string.IsNullOrEmpty(User))
            {
                return;
            }

            int backslash = User.IndexOf('\\');
            int at = User.LastIndexOf('@');
            if (backslash > 0)
            {
                ActiveDirectoryServer = User.Substring(0, backslash);
                User = User.Substring(backslash + 1);
            }
            else if (at > 0)
            {
                ActiveDirectoryServer = User.Substring(at + 1);
                User = User.Substring(0, at);
            }
        }
    }
}
