/*
 * Holds one installation's SIP settings as WPF dependency properties for editing. The constructor
 * copies every value from the settings' Sip section, UpdateInstallationSettings writes them back
 * into a given settings object, and RebootRequired compares the edited values with a settings
 * object by building a second instance from it. The passed settings object is kept so the display
 * label can read its name and host.
 */
using System;
using System.Windows;
using SolneDor.Base.Configuration;

namespace SolneDor.Controls.ViewModels
{
    /// <summary>
    /// ViewModel implementation for SIP settings
    /// </summary>
    public class SIPSettingsViewModel : DependencyObject
    {
        /// <summary>
        /// Kept only for DisplayMemberValue, which reads it on every access, so later changes to
        /// this object's name or host show up in the label.
        /// </summary>
        private InstallationSettings _installationSettings;

        /// <summary>
        /// Copied once in the constructor and never written back by UpdateInstallationSettings.
        /// </summary>
        public Guid InstallationID;

        #region Dependency Properties and Wrappers

        /// <summary>
        /// Backed by RegistrationIntervalProperty, which is registered further down; that is fine
        /// because static fields are all initialized before any instance getter or setter can run.
        /// </summary>
        public int RegistrationInterval
        {
            get
            {
                return (int)GetValue(RegistrationIntervalProperty);
            }
            set
            {
                SetValue(RegistrationIntervalProperty, value);
            }
        }

        /// <summary>
        /// The metadata defaults here and below only hold until the constructor runs, since it
        /// assigns all nine wrapped properties from the settings.
        /// </summary>
        public static readonly DependencyProperty EnabledProperty = DependencyProperty.Register("Enabled",
            typeof(bool),
            typeof(SIPSettingsViewModel),
            new UIPropertyMetadata(false));

        public bool Enabled
        {
            get
            {
                return (bool)GetValue(EnabledProperty);
            }
            set
            {
                SetValue(EnabledProperty, value);

            }
        }
        public static readonly DependencyProperty UseKeepAliveProperty = DependencyProperty.Register("UseKeepAlive",
            typeof(bool),
            typeof(SIPSettingsViewModel),
            new UIPropertyMetadata(false));

        public bool UseKeepAlive
        {
            get
            {
                return (bool)GetValue(UseKeepAliveProperty);
            }
            set
            {
                SetValue(UseKeepAliveProperty, value);

            }
        }


        public static readonly DependencyProperty KeepAliveIntervalProperty = DependencyProperty.Register("KeepAliveInterval",
            typeof(int),
            typeof(SIPSettingsViewModel),
            new UIPropertyMetadata(10));

        public int KeepAliveInterval
        {
            get
            {
                return (int)GetValue(KeepAliveIntervalProperty);
            }
            set
            {
                SetValue(KeepAliveIntervalProperty, value);

            }
        }


        /// <summary>
        /// Registered after its wrapper above; its default of 3600 is likewise replaced by the
        /// constructor.
        /// </summary>
        public static readonly DependencyProperty RegistrationIntervalProperty = DependencyProperty.Register("RegistrationInterval",
            typeof(int),
            typeof(SIPSettingsViewModel),
            new UIPropertyMetadata(3600));

        public static readonly DependencyProperty LoginIDProperty = DependencyProperty.Register("LoginID",
            typeof(string),
            typeof(SIPSettingsViewModel),
            new UIPropertyMetadata("user"));

        public string LoginID
        {
            get
            {
                return (string)GetValue(LoginIDProperty);
            }
            set
            {
                SetValue(LoginIDProperty, value);

            }
        }

        /// <summary>
        /// Compared with exact, case-sensitive equality in RebootRequired, unlike LoginID and
        /// DisplayName.
        /// </summary>
        public static readonly DependencyProperty PasswordProperty = DependencyProperty.Register("Password",
            typeof(string),
            typeof(SIPSettingsViewModel),
            new UIPropertyMetadata("password"));

        public string Password
        {
            get
            {
                return (string)GetValue(PasswordProperty);
            }
            set
            {
                SetValue(PasswordProperty, value);

            }
        }
        public static readonly DependencyProperty DisplayNameProperty = DependencyProperty.Register("DisplayName",
            typeof(string),
            typeof(SIPSettingsViewModel),
            new UIPropertyMetadata("user"));

        public string DisplayName
        {
            get
            {
                return (string)GetValue(DisplayNameProperty);
            }
            set
            {
                SetValue(DisplayNameProperty, value);

            }
        }

        public static readonly DependencyProperty ProxyProperty = DependencyProperty.Register("Proxy",
            typeof(string),
            typeof(SIPSettingsViewModel),
            new UIPropertyMetadata("localhost"));

        public string Proxy
        {
            get
            {
                return (string)GetValue(ProxyProperty);
            }
            set
            {
                SetValue(ProxyProperty, value);

            }
        }
        public static readonly DependencyProperty OutboundProxyProperty = DependencyProperty.Register("OutboundProxy",
            typeof(string),
            typeof(SIPSettingsViewModel),
            new UIPropertyMetadata("localhost"));

        public string OutboundProxy
        {
            get
            {
                return (string)GetValue(OutboundProxyProperty);
            }
            set
            {
                SetValue(OutboundProxyProperty, value);

            }
        }


        #endregion



        #region C'tor

        /// <summary>
        /// A null argument throws at once; a null Sip section throws only after InstallationID and
        /// the stored settings have been set.
        /// </summary>
        public SIPSettingsViewModel(InstallationSettings installationSettings)
        {
            
            InstallationID = installationSettings.InstallationID;
            _installationSettings = installationSettings;
            Enabled = installationSettings.Sip.Enabled;
            UseKeepAlive = installationSettings.Sip.UseKeepAlive;
            KeepAliveInterval = installationSettings.Sip.KeepAliveInterval;
            RegistrationInterval = installationSettings.Sip.RegistrationInterval;
            LoginID = installationSettings.Sip.LoginID;
            Password = installationSettings.Sip.Password;
            DisplayName = installationSettings.Sip.DisplayName;
            Proxy = installationSettings.Sip.Proxy;
            OutboundProxy = installationSettings.Sip.OutboundProxy;
        }

        #endregion

        #region Public methods

        /// <summary>
        /// Overwrites the Sip section of the given object in place, leaving its InstallationID and
        /// other sections as they were. Call RebootRequired with the same object before this,
        /// because afterwards both sides compare equal and no reboot is reported.
        /// </summary>
        public void UpdateInstallationSettings(InstallationSettings oldSettings)
        {
            oldSettings.Sip.Enabled = Enabled;
            oldSettings.Sip.UseKeepAlive = UseKeepAlive;
            oldSettings.Sip.KeepAliveInterval = KeepAliveInterval;
            oldSettings.Sip.RegistrationInterval = RegistrationInterval;
            oldSettings.Sip.LoginID = LoginID;
            oldSettings.Sip.Password = Password;
            oldSettings.Sip.DisplayName = DisplayName;
            oldSettings.Sip.Proxy = Proxy;
            oldSettings.Sip.OutboundProxy = OutboundProxy;
        }

        public bool RebootRequired(InstallationSettings oldSettings)
        {
            // A fresh instance reads the old values through the same constructor, so both sides
            // are taken from the settings the same way.
            var oldSip = new SIPSettingsViewModel(oldSettings);

            // LoginID and DisplayName compare case-insensitively, everything else exactly; for
            // example changing only the login from user to User, with all else equal, returns
            // false, while the same case change in Proxy returns true.
            if (oldSip.Enabled == Enabled
                && oldSip.UseKeepAlive == UseKeepAlive
                && oldSip.KeepAliveInterval == KeepAliveInterval
                && oldSip.RegistrationInterval == RegistrationInterval
                && String.Equals(oldSip.LoginID, LoginID, StringComparison.OrdinalIgnoreCase)
                && oldSip.Password == Password
                && String.Equals(oldSip.DisplayName, DisplayName, StringComparison.OrdinalIgnoreCase)
                && oldSip.Proxy == Proxy
                && oldSip.OutboundProxy == OutboundProxy)
            {
                return false;
            }

            return true;
        }

        #endregion


        #region Other public properties
        /// <summary>
        /// Builds the label from the stored settings, e.g. name Main and host server1 give Main
        /// (server1).
        /// </summary>
        public string DisplayMemberValue
        {
            get
            {
                return _installationSettings.Name + " (" + _installationSettings.EntityMgr.Host + ")";
            }
        }
        #endregion

    }
}
