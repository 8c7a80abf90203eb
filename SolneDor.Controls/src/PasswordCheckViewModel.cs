/*
 * Checks a password typed twice against the current user of an installation. SetInstallation
 * stores the installation and its salt and passes the installation's authorization agent to
 * SetAuthAgent. SetAuthAgent fills UserName from the Active Directory name or, if that is blank,
 * from a lookup of the current user ID. CheckPassword needs the agent (and, for Active Directory
 * users, the installation) to be set first, and picks its check by the same Active Directory test.
 */
using SolneDor.Base;
using SolneDor.BusinessLogic;
using System;
using System.Windows;

namespace SolneDor.Controls
{
    public class PasswordCheckViewModel : DependencyObject
    {
        #region Dependency Properties

        public string UserName
        {
            get { return (string)GetValue(UserNameProperty); }
            set { SetValue(UserNameProperty, value); }
        }

        public static readonly DependencyProperty UserNameProperty =
            DependencyProperty.Register(
                "UserName",
                typeof(string),
                typeof(PasswordCheckViewModel));

        public string Password
        {
            get { return (string)GetValue(PasswordProperty); }
            set { SetValue(PasswordProperty, value); }
        }

        public static readonly DependencyProperty PasswordProperty =
            DependencyProperty.Register(
                "Password",
                typeof(string),
                typeof(PasswordCheckViewModel));

        public string Password2
        {
            get { return (string)GetValue(Password2Property); }
            set { SetValue(Password2Property, value); }
        }

        public static readonly DependencyProperty Password2Property =
            DependencyProperty.Register(
                "Password2",
                typeof(string),
                typeof(PasswordCheckViewModel));

        #endregion Dependency Properties

        #region Fields

        IAuthorizationAgent _authAgent;

        string _salt;

        IInstallationFacade _installation;

        #endregion Fields

        #region Constructor
        public PasswordCheckViewModel()
        {
            
        }

        #endregion Constructor

        /// <summary>
        /// A null installation is stored, then NotInitialized is returned, leaving salt and agent
        /// from any earlier call; otherwise the result is SetAuthAgent's.
        /// </summary>
        public Error SetInstallation(IInstallationFacade installation)
        {
            _installation = installation;
            if (_installation == null)
            {
                return new Error(ErrorCode.NotInitialized);
            }

            SetSalt(_installation.Salt);
            return SetAuthAgent(_installation.AuthAgent);
        }

        /// <summary>
        /// On a failed name lookup, the lookup's error is returned and UserName keeps its previous
        /// value.
        /// </summary>
        public Error SetAuthAgent(IAuthorizationAgent agent)
        {
            if (agent == null)
            {
                return new Error(ErrorCode.NotInitialized);
            }

            _authAgent = agent;

            Error result = Error.OK;

            if (string.IsNullOrWhiteSpace(_authAgent.CurrentUserActiveDirectoryName))
            {
                MethodResult<string> name = _authAgent.GetUserName(_authAgent.CurrentUserID);
                result = name.Result;
                if (name.Result == Error.OK)
                {
                    UserName = name.ReturnValue;
                }
            }
            else
            {
                UserName = _authAgent.CurrentUserActiveDirectoryName;
            }

            return result;
        }

        public void SetSalt(string salt)
        {
            _salt = salt;
        }
        
        /// <summary>
        /// Both entries are trimmed before checking; a null Password or Password2 is passed on as
        /// null.
        /// </summary>
        public Error CheckPassword()
        {
            Error result;

            string username = UserName;
            string pass1 = Password?.Trim();
            string pass2 = Password2?.Trim();

            // Users without an Active Directory name are checked by the agent with UserName, the
            // stored salt and the default timeout. Active Directory users are checked by the
            // installation with the two entries only, and UserName is not used.
            if (string.IsNullOrWhiteSpace(_authAgent.CurrentUserActiveDirectoryName))
            {
                result = _authAgent.IsAuthorizedWithPlainPass(username, pass1, pass2, _salt, VmsTimeout.Default).Result;
            }
            else
            {
                result = _installation.IsAuthorized(pass1, pass2);
            }

            return result;
        }
    }
}
