/*
 * Holds one saved connection entry for the login screen as a WPF view model: server address, port,
 * credentials, save and auto-logon choices, Active Directory and NAT settings, and a preferred
 * core. Most values are dependency properties, so bindings get change notice from the WPF property
 * system, while the three preferred-core properties are plain fields that raise PropertyChanged
 * themselves. Instances come from CreateFromConfiguration, which copies an InstallationSettings,
 * or from CreateDefault; both fill the values first and build DisplayText last. Turning AutoLogon
 * on forces both save options on and locks them, and turning it off unlocks them again.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Runtime.CompilerServices;

using SolneDor.BusinessLogic;
using SolneDor.BusinessLogic.HeavyweightEntities;
using SolneDor.Base.Configuration;

namespace SolneDor.ClientUI
{
    /// <summary>
    /// Derives from DependencyObject for the registered properties and also implements
    /// INotifyPropertyChanged, because the preferred-core properties are ordinary fields that the
    /// property system does not track.
    /// </summary>
    public class LoginEntryViewModel : DependencyObject, INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// Backing field for PreferredCoreHost; it starts as an empty string rather than null.
        /// </summary>
        private string preferredCoreHost = string.Empty;

        /// <summary>
        /// A public field, not a property, so assigning it raises no change notice to bindings.
        /// </summary>
        public bool AutoConnectForMultiInstallation;
        
        /// <summary>
        /// With CallerMemberName an omitted argument becomes the calling member's name, though the
        /// setters here pass the name explicitly; nothing is raised when no handler is attached.
        /// </summary>
        protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// Computed by SetDisplayText from Name and Host rather than set by callers of the
        /// factories.
        /// </summary>
        public static readonly DependencyProperty DisplayTextProperty = DependencyProperty
               .Register("DisplayText", typeof(string), typeof(LoginEntryViewModel), new UIPropertyMetadata(string.Empty));
        public string DisplayText
        {
            get { return (string)GetValue(DisplayTextProperty); }
            set { SetValue(DisplayTextProperty, value); }
        }

        public static readonly DependencyProperty NameProperty = DependencyProperty
            .Register("Name", typeof(string), typeof(LoginEntryViewModel), new UIPropertyMetadata(string.Empty));
        public string Name
        {
            get { return (string)GetValue(NameProperty); }
            set { SetValue(NameProperty, value); }
        }

        public static readonly DependencyProperty HostProperty = DependencyProperty
               .Register("Host", typeof(string), typeof(LoginEntryViewModel), new UIPropertyMetadata(string.Empty));
        public string Host
        {
            get { return (string)GetValue(HostProperty); }
            set { SetValue(HostProperty, value); }
        }

        /// <summary>
        /// Defaults to 60000, the same port CreateDefault sets explicitly.
        /// </summary>
        public static readonly DependencyProperty PortProperty = DependencyProperty
               .Register("Port", typeof(int), typeof(LoginEntryViewModel), new UIPropertyMetadata(60000));
        public int Port
        {
            get { return (int)GetValue(PortProperty); }
            set { SetValue(PortProperty, value); }
        }

        public static readonly DependencyProperty UserProperty = DependencyProperty
              .Register("User", typeof(string), typeof(LoginEntryViewModel), new UIPropertyMetadata(string.Empty));
        public string User
        {
            get { return (string)GetValue(UserProperty); }
            set { SetValue(UserProperty, value); }
        }

        /// <summary>
        /// Registered under the name ShowAutoAndSaveCredentials while the wrapper property is
        /// ShowAutoAndSave; with no metadata its default is false. CreateFromConfiguration sets it
        /// false in the IsFrench branch and true otherwise.
        /// </summary>
        public static readonly DependencyProperty ShowAutoAndSaveCredentialsProperty = DependencyProperty
                .Register("ShowAutoAndSaveCredentials", typeof(bool), typeof(LoginEntryViewModel));
        public bool ShowAutoAndSave
        {
            get { return (bool)GetValue(ShowAutoAndSaveCredentialsProperty); }
            set { SetValue(ShowAutoAndSaveCredentialsProperty, value); }
        }
        
        public static readonly DependencyProperty PassProperty = DependencyProperty
              .Register("Pass", typeof(string), typeof(LoginEntryViewModel), new UIPropertyMetadata(string.Empty));
        public string Pass
        {
            get { return (string)GetValue(PassProperty); }
            set { SetValue(PassProperty, value); }
        }

        public static readonly DependencyProperty Pass2Property = DependencyProperty
              .Register("Pass2", typeof(string), typeof(LoginEntryViewModel), new UIPropertyMetadata(string.Empty));
        public string Pass2
        {
            get { return (string)GetValue(Pass2Property); }
            set { SetValue(Pass2Property, value); }
        }
        
        public static readonly DependencyProperty CommentProperty = DependencyProperty
              .Register("Comment", typeof(string), typeof(LoginEntryViewModel), new UIPropertyMetadata(string.Empty));
        public string Comment
        {
            get { return (string)GetValue(CommentProperty); }
            set { SetValue(CommentProperty, value); }
        }

        /// <summary>
        /// SaveUsername starts true and SavePassword false, and both Enabled flags start true, so
        /// the user may change them until AutoLogon locks them.
        /// </summary>
        public static readonly DependencyProperty SaveUsernameProperty = DependencyProperty
               .Register("SaveUsername", typeof(bool), typeof(LoginEntryViewModel), new UIPropertyMetadata(true));
        public bool SaveUsername
        {
            get { return (bool)GetValue(SaveUsernameProperty); }
            set { SetValue(SaveUsernameProperty, value); }
        }

        public static readonly DependencyProperty SavePasswordProperty = DependencyProperty
               .Register("SavePassword", typeof(bool), typeof(LoginEntryViewModel), new UIPropertyMetadata(false));
        public bool SavePassword
        {
            get { return (bool)GetValue(SavePasswordProperty); }
            set { SetValue(SavePasswordProperty, value); }
        }

        public static readonly DependencyProperty SaveUsernameEnabledProperty = DependencyProperty
              .Register("SaveUsernameEnabled", typeof(bool), typeof(LoginEntryViewModel), new UIPropertyMetadata(true));
        public bool SaveUsernameEnabled
        {
            get { return (bool)GetValue(SaveUsernameEnabledProperty); }
            set { SetValue(SaveUsernameEnabledProperty, value); }
        }

        public static readonly DependencyProperty SavePasswordEnabledProperty = DependencyProperty
              .Register("SavePasswordEnabled", typeof(bool), typeof(LoginEntryViewModel), new UIPropertyMetadata(true));
        public bool SavePasswordEnabled
        {
            get { return (bool)GetValue(SavePasswordEnabledProperty); }
            set { SetValue(SavePasswordEnabledProperty, value); }
        }

        /// <summary>
        /// Registered with OnAutoLoginChanged as change callback; WPF invokes it only when the
        /// value really changes, so assigning false to a fresh instance, whose default is already
        /// false, leaves the Enabled flags untouched.
        /// </summary>
        public static readonly DependencyProperty AutoLogonProperty = DependencyProperty
              .Register("AutoLogon", typeof(bool), typeof(LoginEntryViewModel), new UIPropertyMetadata(false, OnAutoLoginChanged));
        public bool AutoLogon
        {
            get { return (bool)GetValue(AutoLogonProperty); }
            set { SetValue(AutoLogonProperty, value); }
        }

        public static readonly DependencyProperty AutoLogonEnabledProperty = DependencyProperty
              .Register("AutoLogonEnabled", typeof(bool), typeof(LoginEntryViewModel), new UIPropertyMetadata(true));
        public bool AutoLogonEnabled
        {
            get { return (bool)GetValue(AutoLogonEnabledProperty); }
            set { SetValue(AutoLogonEnabledProperty, value); }
        }

        public static readonly DependencyProperty UseActiveDirectoryProperty = DependencyProperty
              .Register("UseActiveDirectory", typeof(bool), typeof(LoginEntryViewModel), new UIPropertyMetadata(false));
        public bool UseActiveDirectory
        {
            get { return (bool)GetValue(UseActiveDirectoryProperty); }
            set { SetValue(UseActiveDirectoryProperty, value); }
        }

        public static readonly DependencyProperty ActiveDirectoryServerProperty = DependencyProperty
              .Register("ActiveDirectoryServer", typeof(string), typeof(LoginEntryViewModel), new UIPropertyMetadata(string.Empty));
        public string ActiveDirectoryServer
        {
            get { return (string)GetValue(ActiveDirectoryServerProperty); }
            set { SetValue(ActiveDirectoryServerProperty, value); }
        }
        
        public static readonly DependencyProperty UseNatProperty = DependencyProperty
             .Register("UseNat", typeof(bool), typeof(LoginEntryViewModel), new UIPropertyMetadata(false));
        public bool UseNat
        {
            get { return (bool)GetValue(UseNatProperty); }
            set { SetValue(UseNatProperty, value); }
        }

        private bool specifyPreferredCore = false;
        /// <summary>
        /// The setter compares before assigning, so setting the same value again raises no
        /// PropertyChanged.
        /// </summary>
        public bool SpecifyPreferredCore
        {
            get { return specifyPreferredCore; }
            set
            {
                if (value != this.specifyPreferredCore)
                {
                    this.specifyPreferredCore = value;
                    OnPropertyChanged("SpecifyPreferredCore");
                }
            }
        }

        private long? preferredCoreID = null;
        /// <summary>
        /// The lifted != on long? treats two nulls as equal, so clearing an already null ID raises
        /// no event.
        /// </summary>
        public long? PreferredCoreID
        {
            get { return preferredCoreID; }
            set
            {
                if (value != this.preferredCoreID)
                {
                    this.preferredCoreID = value;
                    OnPropertyChanged("PreferredCoreID");
                }
            }
        }
        /// <summary>
        /// Strings are compared by value here, so assigning an equal string raises no event.
        /// </summary>
        public string PreferredCoreHost
        {
            get { return preferredCoreHost; }
            set
            {
                if (value != this.preferredCoreHost)
                {
                    this.preferredCoreHost = value;
                    OnPropertyChanged("PreferredCoreHost");
                }
            }
        }

        /// <summary>
        /// Set only by CreateFromConfiguration; an entry from CreateDefault keeps Guid.Empty.
        /// </summary>
        public Guid InstallationID { get; private set; }

        /// <summary>
        /// Change callback for AutoLogon; it does nothing when the source is not a
        /// LoginEntryViewModel. Its assignments go through the property system, so they take effect
        /// at once, even while a factory method is still populating the instance.
        /// </summary>
        public static void OnAutoLoginChanged(DependencyObject source, DependencyPropertyChangedEventArgs args)
        {
            LoginEntryViewModel vm = source as LoginEntryViewModel;
            if (vm != null)
            {
                if ((bool)args.NewValue == true)
                {
                    // this is only possible if the password is saved
                    vm.SavePassword = true;
                    vm.SavePasswordEnabled = false;
                    vm.SaveUsername = true;
                    vm.SaveUsernameEnabled = false;
                }
                else
                {
                    // the user is free to change the setting
                    vm.SavePasswordEnabled = true;
                    // Only the Enabled flags are restored; the Save values forced on earlier stay
                    // true until the user clears them.
                    vm.SaveUsernameEnabled = true;
                }
            }
        }

        /// <summary>
        /// Name "Main" with Host "srv1" gives "Main (srv1)", while a null, empty or whitespace Name
        /// gives just "srv1". It is called only at the end of the two factory methods, so later
        /// edits to Name or Host do not refresh DisplayText by themselves.
        /// </summary>
        private void SetDisplayText()
        {
            if (string.IsNullOrWhiteSpace(Name))
                DisplayText = string.Format("{0}", Host);
            else
                DisplayText = string.Format("{0} ({1})", Name, Host);
        }

        /// <summary>
        /// Copies one InstallationSettings into a new view model; settings and its EntityMgr and
        /// Authentication parts are read without null checks.
        /// </summary>
        public static LoginEntryViewModel CreateFromConfiguration(InstallationSettings settings)
        {
            LoginEntryViewModel vm = new LoginEntryViewModel();
            vm.InstallationID = settings.InstallationID;
            vm.Name = settings.Name;
            vm.Host = settings.EntityMgr.Host;
            vm.Port = settings.EntityMgr.Port;
            vm.UseActiveDirectory = settings.Authentication.UseAdLogin;
            vm.ActiveDirectoryServer = settings.Authentication.ActiveDirectoryServer;
            vm.UseNat = settings.UseNatMapping;

            // In the IsFrench case no credentials are taken from settings, and the save and
            // auto-logon options are turned off and hidden.
            if (settings.IsFrench)
            {
                vm.User = string.Empty;
                vm.Pass = string.Empty;
                vm.Pass2 = string.Empty;
                vm.SavePassword = false;
                vm.SaveUsername = false;
                vm.AutoLogon = false;
                vm.ShowAutoAndSave = false;
            }
            else
            {
                vm.User = settings.Authentication.Username;
                // Each save flag follows from whether its value is present: a stored username "op"
                // gives SaveUsername true, while an empty or whitespace one gives false.
                vm.SaveUsername = !string.IsNullOrWhiteSpace(vm.User);

                vm.Pass = settings.Authentication.Pass;
                vm.Pass2 = settings.Authentication.Pass2;
                vm.SavePassword = !string.IsNullOrWhiteSpace(vm.Pass);
                // The order matters: when the stored value is true, OnAutoLoginChanged then forces
                // SaveUsername and SavePassword to true and disables them, overriding what was
                // just derived. For example, an empty stored password with AutoLogin true still
                // ends with SavePassword true. Assigned before the lines above, those lines would
                // undo that.
                vm.AutoLogon = settings.Authentication.AutoLogin;
                vm.ShowAutoAndSave = true;
            }
            
            // Runs last so that Name and Host are already set.
            vm.SetDisplayText();

            return vm;
        }

        /// <summary>
        /// Builds an entry not tied to any installation and pointing at localhost; InstallationID
        /// stays Guid.Empty and the preferred-core values keep their field defaults.
        /// </summary>
        public static LoginEntryViewModel CreateDefault()
        {
            LoginEntryViewModel vm = new LoginEntryViewModel
            {
                Host = "localhost",
                Port = 60000,
                User = "",
                Pass = "",
                SaveUsername = true,
                SavePassword = false,
                AutoLogon = false,
                UseActiveDirectory = false,
                ActiveDirectoryServer = string.Empty,
                UseNat = false,
            };

            vm.SetDisplayText();

            return vm;
        }
    }
}
