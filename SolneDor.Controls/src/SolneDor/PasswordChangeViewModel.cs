/*
 * Holds the state of a password change dialog for the installation's current user and applies it
 * in ChangePassword. The constructor reads the user's ForceSecurePassword flag and enables the
 * secure-password option only for user ID 1001. It turns on the second password when a non-empty
 * old second password is passed. ChangePassword first saves the user entity with the chosen flag
 * and a new change timestamp. It then sets the password through the authentication agent, passing
 * the installation's salt.
 */
using System;
using System.Windows;
using SolneDor.Base;
using SolneDor.BusinessLogic;
using SolneDor.BusinessLogic.HeavyweightEntities;

namespace SolneDor
{
    public class PasswordChangeViewModel : DependencyObject
    {
        public static readonly DependencyProperty UseSecurePasswordProperty =
            DependencyProperty.Register("UseSecurePassword", typeof(bool), typeof(PasswordChangeViewModel));

        public static readonly DependencyProperty UseSecurePasswordEnabledProperty =
          DependencyProperty.Register("UseSecurePasswordEnabled", typeof(bool), typeof(PasswordChangeViewModel));

        public static readonly DependencyProperty UsePassword2Property =
            DependencyProperty.Register("UsePassword2", typeof(bool), typeof(PasswordChangeViewModel));

        public static readonly DependencyProperty PasswordProperty =
            DependencyProperty.Register("Password", typeof(string), typeof(PasswordChangeViewModel));

        public static readonly DependencyProperty PasswordRepeatProperty =
            DependencyProperty.Register("PasswordRepeat", typeof(string), typeof(PasswordChangeViewModel));

        public static readonly DependencyProperty Password2Property =
            DependencyProperty.Register("Password2", typeof(string), typeof(PasswordChangeViewModel));

        public static readonly DependencyProperty Password2RepeatProperty =
            DependencyProperty.Register("Password2Repeat", typeof(string), typeof(PasswordChangeViewModel));

        private Guid _installationID;

        /// <summary>
        /// Both old passwords are kept exactly as given to the constructor. Their setters are
        /// private, and nothing in this class changes them afterwards.
        /// </summary>
        private string _passwordOldProperty;
        private string _password2OldProperty;

        public string PasswordOld
        {
            get { return this._passwordOldProperty; }
            private set { this._passwordOldProperty = value; }
        }

        public string Password2Old
        {
            get { return this._password2OldProperty; }
            private set { this._password2OldProperty = value; }
        }

        public bool UseSecurePassword
        {
            get { return (bool)GetValue(UseSecurePasswordProperty); }
            set { SetValue(UseSecurePasswordProperty, value); }
        }

        public bool UseSecurePasswordEnabled
        {
            get { return (bool)GetValue(UseSecurePasswordEnabledProperty); }
            set { SetValue(UseSecurePasswordEnabledProperty, value); }
        }

        public bool UsePassword2
        {
            get { return (bool)GetValue(UsePassword2Property); }
            set { SetValue(UsePassword2Property, value); }
        }

        public string Password
        {
            get { return (string)GetValue(PasswordProperty); }
            set { SetValue(PasswordProperty, value); }
        }

        public string PasswordRepeat
        {
            get { return (string)GetValue(PasswordRepeatProperty); }
            set { SetValue(PasswordRepeatProperty, value); }
        }

        public string Password2
        {
            get { return (string)GetValue(Password2Property); }
            set { SetValue(Password2Property, value); }
        }

        public string Password2Repeat
        {
            get { return (string)GetValue(Password2RepeatProperty); }
            set { SetValue(Password2RepeatProperty, value); }
        }

        public PasswordChangeViewModel(Guid installationID, string passwordOld, string password2Old)
        {
            this._installationID = installationID;
            this.PasswordOld = passwordOld;
            this.Password2Old = password2Old;

            // The constructor looks up the installation and its current user right away, so the ID
            // must resolve to an installation that has a current user.
            InstallationFacade installation = InstallationManager.GetInstance().GetInstallation(this._installationID);
            User user = installation.AuthAgent.GetUser(installation.AuthAgent.CurrentUserID);
            this.UseSecurePassword = user.ForceSecurePassword;
            // default admin is allowed to use insecure passwords
            this.UseSecurePasswordEnabled = 
                (installation.AuthAgent.CurrentUserID == 1001);
            // Null and empty both count as having no second password: "" gives false, while "x"
            // gives true.
            this.UsePassword2 = (this.Password2Old != null) && 
                                (this.Password2Old.Equals(string.Empty) == false);
        }

        /// <summary>
        /// Set password for user defined in "CurrentUserID"
        /// </summary>
        public Error ChangePassword()
        {
            // Null, empty and whitespace-only passwords are refused with InvalidParameter before
            // anything is saved.
            if (string.IsNullOrWhiteSpace(this.Password))
            {
                return new Error(ErrorCode.InvalidParameter);
            }

            var forceSecurePass = this.UseSecurePassword;
            // Surrounding spaces are removed before the password is set, so " abc " becomes "abc".
            var plainPassword = this.Password.Trim();
            // With UsePassword2 set, a Password2 that was never set stays null, like an empty one.
            var plainPassword2 = this.UsePassword2 ? this.Password2?.Trim() : null;

            InstallationFacade installation = InstallationManager.GetInstance().GetInstallation(this._installationID);

            // Now the user may change the password
            User user = installation.AuthAgent.GetUser(installation.AuthAgent.CurrentUserID);
            // The flag and LastPassChange are saved before the password itself. A failed SetEntity
            // returns its error and leaves the password unchanged. A failure in the later password
            // call happens after the entity is already saved.
            user.ForceSecurePassword = forceSecurePass;
            user.LastPassChange = TimeConversion.NowAsLong;
            Error error = installation.EntityAgent.SetEntity(user);
            if (error != Error.OK)
            {
                return error;
            }

            // Both passwords are set for CurrentUserID along with the installation's salt and the
            // default timeout, and the resulting Error becomes the method's result.
            return installation.AuthAgent.SetPasswordWithPlainPass(installation.AuthAgent.CurrentUserID, plainPassword, plainPassword2, installation.Salt, true, VmsTimeout.Default);
        }
    }
}
