using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Configuration;
using GalaSoft.MvvmLight;
using SolneDor.BusinessLogic;
using SolneDor.Base.Configuration;
using SolneDor.BusinessLogic.HeavyweightEntities;

namespace SolneDor.ClientUI.ViewModels
{
    /// <summary>
    /// Class LoginEntryViewModel.
    /// </summary>
    /// <seealso cref="GalaSoft.MvvmLight.ObservableObject" />
    public class LoginEntryViewModel : ObservableObject
    {

        /// <summary>
        /// Plain public field, so changes raise no property notification.
        /// </summary>
        public bool AutoConnectForMultiInstallation;

        /// <summary>
        /// Gets or sets the Text i.e. which is displayed in the DropDown list.
        /// </summary>
        /// <value>The display text.</value>
        public string DisplayText
        {
            get { return _displayText; }
            set { Set(ref _displayText, value);}
        }
        private string _displayText = string.Empty;

        /// <summary>
        /// Gets or sets the name.
        /// </summary>
        /// <value>The name.</value>
        public string Name
        {
            get { return _name; }
            set
            {
                Set(ref _name, value);
            }
        }
        private string _name = string.Empty;

        /// <summary>
        /// Empty unless the entry was built by CreateFromConfiguration.
        /// </summary>
        public System.Guid InstallationID { get; private set; }

        private string _host;
        /// <summary>
        /// Gets or sets the host.
        /// </summary>
        /// <value>The host.</value>
        public string Host
        {
            get { return _host; }
            set
            {
                Set( ref _host, value);
            }
        }

        /// <summary>
        /// Defaults to 60000, the same port CreateDefault sets.
        /// </summary>
        private int _port = 60000;
        /// <summary>
        /// Gets or sets the port.
        /// </summary>
        /// <value>The port.</value>
        public int Port
        {
            get { return _port; }
            set { Set(ref _port, value); }
        }

        private string _user = string.Empty;
        /// <summary>
        /// Gets or sets the user.
        /// </summary>
        /// <value>The user.</value>
        public string User
        {
            get { return _user; }
            set { Set(ref _user, value); }
        }

        private string _pass = string.Empty;
        /// <summary>
        /// Gets or sets the pass.
        /// </summary>
        /// <value>The pass.</value>
        public string Pass
        {
            get { return _pass; }
            set { Set(ref _pass, value); }
        }

        private string _pass2 = string.Empty;
        /// <summary>
        /// Gets or sets the pass.
        /// </summary>
        /// <value>The pass.</value>
        public string Pass2
        {
            get { return _pass2; }
            set { Set(ref _pass2, value); }
        }
        /// <summary>
        /// Gets or sets the comment.
        /// </summary>
        /// <value>The comment.</value>
        public string Comment
        {
            get { return _comment; }
            set { Set(ref _comment, value); }
        }

        private string _comment = string.Empty;

        /// <summary>
        /// Starts true, so a new entry saves the username unless told otherwise.
        /// </summary>
        private bool _saveUsername = true;
        /// <summary>
        /// Gets or sets a value indicating whether [save username].
        /// </summary>
        /// <value><c>true</c> if [save username]; otherwise, <c>false</c>.</value>
        public bool SaveUsername
        {
            get { return _saveUsername; }
            set
            {
                Set(ref _saveUsername, value);
            }
        }

        private bool _savePassword;
        /// <summary>
        /// Gets or sets a value indicating whether [save password].
        /// </summary>
        /// <value><c>true</c> if [save password]; otherwise, <c>false</c>.</value>
        public bool SavePassword
        {
            get { return _savePassword; }
            set
            {
                Set(ref _savePassword, value);
            }
        }

        private bool _enableCredentials = true;
        /// <summary>
        /// Gets or sets a value indicating whether [enable credentials].
        /// </summary>
        /// <value><c>true</c> if [enable credentials]; otherwise, <c>false</c>.</value>
        public bool EnableCredentials
        {
            get { return _enableCredentials; }
            set { Set(ref _enableCredentials, value); }
        }

        private bool _saveUsernameEnabled = true;
        /// <summary>
        /// Gets or sets a value indicating whether [save username enabled].
        /// </summary>
        /// <value><c>true</c> if [save username enabled]; otherwise, <c>false</c>.</value>
        public bool SaveUsernameEnabled
        {
            get { return _saveUsernameEnabled; }
            set
            {
                Set(ref _saveUsernameEnabled, value);
            }
        }

        private bool _savePasswordEnabled = true;
        /// <summary>
        /// Gets or sets a value indicating whether [save password enabled].
        /// </summary>
        /// <value><c>true</c> if [save password enabled]; otherwise, <c>false</c>.</value>
        public bool SavePasswordEnabled
        {
            get { return _savePasswordEnabled; }
            set
            {
                Set(ref _savePasswordEnabled, value);
            }
        }

        private bool _autoLogon;
        /// <summary>
        /// Gets or sets a value indicating whether [automatic logon].
        /// </summary>
        /// <value><c>true</c> if [automatic logon]; otherwise, <c>false</c>.</value>
        public bool AutoLogon
        {
            get { return _autoLogon; }
            set
            {
                // The cascade runs only on a real change; setting AutoLogon to its current value
                // does not re-lock or unlock the save options.
                if (Set(ref _autoLogon, value))
                {
                    OnAutoLoginChanged(this);
                }
            }
        }
        private bool _autoLogonEnabled = true;
        /// <summary>
        /// Gets or sets a value indicating whether [automatic logon enabled].
        /// </summary>
        /// <value><c>true</c> if [automatic logon enabled]; otherwise, <c>false</c>.</value>
        public bool AutoLogonEnabled
        {
            get { return _autoLogonEnabled; }
            set
            {
                Set(ref _autoLogonEnabled, value);
            }
        }

        /// <summary>
        /// Gets a value indicating whether [use active directory].
        /// </summary>
        /// <value><c>true</c> if [use active directory]; otherwise, <c>false</c>.</value>
        public bool UseActiveDirectory
        {
            get
            {
                // Both WindowsLogin and WindowsAD count as Active Directory; only Legacy does not.
                return _selectedAuthenticationMethod != AuthenticationMethod.Legacy;
            }
        }
        private string _activeDirectoryServer = string.Empty;
        /// <summary>
        /// Gets or sets the name of the active directory server.
        /// </summary>
        /// <value>The name of the active directory server.</value>
        public string ActiveDirectoryServer
        {
            get { return _activeDirectoryServer; }
            set { Set(ref _activeDirectoryServer, value); }
        }

        private AuthenticationMethod _selectedAuthenticationMethod = AuthenticationMethod.Legacy;
        /// <summary>
        /// Wie wird die Authentifizierung verwendet?
        /// </summary>
        public AuthenticationMethod SelectedAuthenticationMethod
        {
            get
            {
                return _selectedAuthenticationMethod;
            }
            set
            {
                // Set returns true only when the value actually changes, so re-assigning the
                // current method leaves credentials and save options untouched.
                if (Set(ref _selectedAuthenticationMethod, value))
                {
                    EnableCredentials = value != AuthenticationMethod.WindowsLogin;
                    // Windows login signs in with the current Windows account, so typed
                    // credentials are cleared and the save options are switched off and locked.
                    // Switching back to another method re-enables the credential fields but leaves
                    // the save options off and locked until AutoLogon changes.
                    if (value == AuthenticationMethod.WindowsLogin)
                    {
                        User = string.Empty;
                        Pass = string.Empty;
                        SavePassword = false;
                        SaveUsername = false;

                        SavePasswordEnabled = false;
                        SaveUsernameEnabled = false;
                    }
                }
            }
        }
        private List< AuthenticationMethod > _authenticationMethods = new List< AuthenticationMethod >() { AuthenticationMethod.Legacy, AuthenticationMethod.WindowsLogin, AuthenticationMethod.WindowsAD };
        /// <summary>
        /// All authentication methods
        /// </summary>
        public List<AuthenticationMethod> AuthenticationMethods
        {
            get
            {
                return _authenticationMethods;
            }
            set
            {
                Set( ref _authenticationMethods, value );
            }
        }

        private bool _useNat = false;
        /// <summary>
        /// A value indicating whether NAT should be used to connect to core
        /// </summary>
        public bool UseNat
        {
            get { return _useNat; }
            set { Set(ref _useNat, value); }
        }
        private bool _specifyPreferredCore = false;
        public bool SpecifyPreferredCore
        {
            get { return _specifyPreferredCore; }
            set { Set(ref _specifyPreferredCore, value); }
        }
        private long? _preferredCoreID = null;
        public long? PreferredCoreID
        {
            get { return _preferredCoreID; }
            set { Set( ref _preferredCoreID, value ); }
        }
        private string _preferredCoreHost = string.Empty;
        public string PreferredCoreHost
        {
            get { return _preferredCoreHost;}
            set { Set(ref _preferredCoreHost, value); }
        }

        #region Methods
        /// <summary>
        /// Sets the display text.
        /// </summary>
        private void SetDisplayText()
        {
            DisplayText = string.IsNullOrWhiteSpace(Name) ? $"{Host}" : $"{Name} ({Host})";
        }

        /// <summary>
        /// Creates from configuration.
        /// </summary>
        /// <param name="settings">The installation settings.</param>
        /// <returns>LoginEntryViewModel.</returns>
        public static LoginEntryViewModel CreateFromConfiguration(InstallationSettings settings)
        {
            LoginEntryViewModel vm = new LoginEntryViewModel();
            vm.InstallationID = settings.InstallationID;
            vm.Name = settings.Name;
            vm.Host = settings.EntityMgr.Host;
            vm.Port = settings.EntityMgr.Port;
            vm.ActiveDirectoryServer = settings.Authentication.ActiveDirectoryServer;
            // AD login with no stored username maps to WindowsLogin (current Windows account); AD
            // login with a username maps to WindowsAD. For example, UseAdLogin true and Username
            // "" gives WindowsLogin.
            vm.SelectedAuthenticationMethod = settings.Authentication.UseAdLogin
                ? (string.IsNullOrEmpty(settings.Authentication.Username) ? AuthenticationMethod.WindowsLogin : AuthenticationMethod.WindowsAD)
                : AuthenticationMethod.Legacy;

            vm.UseNat = settings.UseNatMapping;
            //!!!NUR FÜR FRENCH INSTALLATION AUSNAHME

            if (settings.IsFrench)
            {
                vm.User = string.Empty;
                vm.Pass = string.Empty;
                vm.Pass2 = string.Empty;
                vm.SavePassword = false;
                vm.SavePasswordEnabled = false;
                vm.SaveUsername = false;
                vm.SaveUsernameEnabled = false;
                vm.AutoLogon = false;
                vm.AutoLogonEnabled = false;
            }
            else
            {
                vm.User = settings.Authentication.Username;
                // Save flags follow the stored data: a non-blank username or password counts as
                // one that was saved before.
                vm.SaveUsername = !string.IsNullOrWhiteSpace(vm.User);
                vm.Pass = settings.Authentication.Pass;
                vm.Pass2 = settings.Authentication.Pass2;
                vm.SavePassword = !string.IsNullOrWhiteSpace(vm.Pass);

                // Set last so that, when true, its cascade forces and locks both save flags after
                // they were derived above.
                vm.AutoLogon = settings.Authentication.AutoLogin;
            }

            // Called after Name and Host are assigned, since the text is not recomputed when they
            // change later.
            vm.SetDisplayText();
            return vm;
        }

        /// <summary>
        /// Creates the default.
        /// </summary>
        /// <returns>LoginEntryViewModel.</returns>
        public static LoginEntryViewModel CreateDefault()
        {
            // Host "localhost" with no name gives the display text "localhost".
            LoginEntryViewModel vm = new LoginEntryViewModel();
            vm.Host = "localhost";
            vm.Port = 60000;
            vm.User = "";
            vm.Pass = "";

            vm.SaveUsername = true;
            vm.SavePassword = false;
            vm.AutoLogon = false;
            vm.ActiveDirectoryServer = string.Empty;

            vm.UseNat = false;
            vm.SetDisplayText();

            return vm;
        }

        /// <summary>
        /// Called when [automatic login changed].
        /// </summary>
        /// <param name="vm">The vm.</param>
        private static void OnAutoLoginChanged(LoginEntryViewModel vm)
        {
            // Automatic logon needs both username and password stored, so both are forced on and
            // locked. Turning it off only unlocks them and keeps whatever values they had.
            if (vm.AutoLogon)
            {
                vm.SavePassword = true;
                vm.SavePasswordEnabled = false;

                vm.SaveUsername = true;
                vm.SaveUsernameEnabled = false;
            }
            else
            {
                vm.SavePasswordEnabled = true;
                vm.SaveUsernameEnabled = true;
            }
        }
        #endregion
    }
}
