using SolneDor.Base;
using SolneDor.BusinessLogic;
using SolneDor.BusinessLogic.HeavyweightEntities;
using SolneDor.ConfigurationUI.ViewModels.User;
using SolneDor.Controls;
using SolneDor.Controls.ViewModels.Configuration;
using SolneDor.TextResources;
using System;
using System.Windows;
using System.Windows.Controls;

namespace SolneDor.ConfigurationUI {
    /// <summary>
    /// Page for password rules and for setting one or two new passwords for a user.
    /// </summary>
    public class UserPasswordConfigPageViewModel : UserConfigPageViewModel {
        public bool UseSecurePassword {
            get { return (bool)GetValue(UseSecurePasswordProperty); } // get the value stored in the UseSecurePasswordProperty.
            set { SetValue(UseSecurePasswordProperty, value); } // store the value into the UseSecurePasswordProperty.
        }
        public static readonly DependencyProperty UseSecurePasswordProperty = DependencyProperty.Register("UseSecurePassword", typeof(bool), typeof(UserPasswordConfigPageViewModel), new UIPropertyMetadata(ConfigPageViewModel.OnPagePropertyChanged));

        public bool AllowChange {
            get { return (bool)GetValue(AllowChangeProperty); } // get the value stored in the AllowChangeProperty.
            set { SetValue(AllowChangeProperty, value); } // store the value into the AllowChangeProperty.
        }
        public static readonly DependencyProperty AllowChangeProperty = DependencyProperty.Register("AllowChange", typeof(bool), typeof(UserPasswordConfigPageViewModel), new UIPropertyMetadata(ConfigPageViewModel.OnPagePropertyChanged));

        public bool ForceChange {
            get { return (bool)GetValue(ForceChangeProperty); } // get the value stored in the ForceChangeProperty.
            set { SetValue(ForceChangeProperty, value); } // store the value into the ForceChangeProperty.
        }
        public static readonly DependencyProperty ForceChangeProperty = DependencyProperty.Register("ForceChange", typeof(bool), typeof(UserPasswordConfigPageViewModel), new UIPropertyMetadata(ConfigPageViewModel.OnPagePropertyChanged));

        public int ExpireTime {
            get { return (int)GetValue(ExpireTimeProperty); } // get the value stored in the ExpireTimeProperty.
            set { SetValue(ExpireTimeProperty, value); } // store the value into the ExpireTimeProperty.
        }
        /// <summary>
        /// Expiry is kept in the view model as a positive number; whether it applies is held
        /// separately in ForceChange.
        /// </summary>
        public static readonly DependencyProperty ExpireTimeProperty = DependencyProperty.Register("ExpireTime", typeof(int), typeof(UserPasswordConfigPageViewModel), new UIPropertyMetadata(ConfigPageViewModel.OnPagePropertyChanged));

        public long LastChange {
            get { return (long)GetValue(LastChangeProperty); } // get the value stored in the LastChangeProperty.
            set { SetValue(LastChangeProperty, value); } // store the value into the LastChangeProperty.
        }
        public static readonly DependencyProperty LastChangeProperty = DependencyProperty.Register("LastChange",
            typeof(long), typeof(UserPasswordConfigPageViewModel), new UIPropertyMetadata(0L, OnLastChangeChange));

        private static void OnLastChangeChange(DependencyObject source, DependencyPropertyChangedEventArgs e) {
            OnPagePropertyChanged(source, e);
            ((UserPasswordConfigPageViewModel)source).OnLastChangeChange();
        }
        /// <summary>
        /// Derives the DateTime and the "G" general date/time text (current culture) from the
        /// stored long value.
        /// </summary>
        private void OnLastChangeChange() {
            LastChangeAsDateTime = TimeConversion.LongToDateTime(LastChange);
            LastChangeAsString = LastChangeAsDateTime.ToString("G");
        }

        public DateTime LastChangeAsDateTime {
            get { return (DateTime)GetValue(LastChangeAsDateTimeProperty); } // get the value stored in the LastChangeAsDateTimeProperty.
            set { SetValue(LastChangeAsDateTimeProperty, value); } // store the value into the LastChangeAsDateTimeProperty.
        }
        public static readonly DependencyProperty LastChangeAsDateTimeProperty = DependencyProperty.Register("LastChangeAsDateTime",
            typeof(DateTime), typeof(UserPasswordConfigPageViewModel));

        public string LastChangeAsString {
            get { return (string)GetValue(LastChangeAsStringProperty); }
            set { SetValue(LastChangeAsStringProperty, value); }
        }
        public static readonly DependencyProperty LastChangeAsStringProperty = DependencyProperty.Register("LastChangeAsString",
            typeof(string), typeof(UserPasswordConfigPageViewModel));

        public bool ChangePassword {
            get { return (bool)GetValue(ChangePasswordProperty); } // get the value stored in the ChangePasswordProperty.
            set { SetValue(ChangePasswordProperty, value); } // store the value into the ChangePasswordProperty.
        }
        public static readonly DependencyProperty ChangePasswordProperty = DependencyProperty.Register("ChangePassword", typeof(bool), typeof(UserPasswordConfigPageViewModel), new UIPropertyMetadata(ConfigPageViewModel.OnPagePropertyChanged));

        public string Password {
            get { return (string)GetValue(PasswordProperty); } // get the value stored in the PasswordProperty.
            set { SetValue(PasswordProperty, value); } // store the value into the PasswordProperty.
        }
        public static readonly DependencyProperty PasswordProperty = DependencyProperty.Register("Password", typeof(string), typeof(UserPasswordConfigPageViewModel), new UIPropertyMetadata(ConfigPageViewModel.OnPagePropertyChanged));

        public string PasswordRepeat {
            get { return (string)GetValue(PasswordRepeatProperty); } // get the value stored in the PasswordRepeatProperty.
            set { SetValue(PasswordRepeatProperty, value); } // store the value into the PasswordRepeatProperty.
        }
        public static readonly DependencyProperty PasswordRepeatProperty = DependencyProperty.Register("PasswordRepeat", typeof(string), typeof(UserPasswordConfigPageViewModel), new UIPropertyMetadata(ConfigPageViewModel.OnPagePropertyChanged));

        public bool UsePassword2 {
            get { return (bool)GetValue(UsePassword2Property); } // get the value stored in the UsePassword2Property.
            set { SetValue(UsePassword2Property, value); } // store the value into the UsePassword2Property.
        }
        public static readonly DependencyProperty UsePassword2Property = DependencyProperty.Register("UsePassword2", typeof(bool), typeof(UserPasswordConfigPageViewModel), new UIPropertyMetadata(ConfigPageViewModel.OnPagePropertyChanged));

        public string Password2 {
            get { return (string)GetValue(Password2Property); } // get the value stored in the Password2Property.
            set { SetValue(Password2Property, value); } // store the value into the Password2Property.
        }
        public static readonly DependencyProperty Password2Property = DependencyProperty.Register("Password2", typeof(string), typeof(UserPasswordConfigPageViewModel), new UIPropertyMetadata(ConfigPageViewModel.OnPagePropertyChanged));

        public string Password2Repeat {
            get { return (string)GetValue(Password2RepeatProperty); } // get the value stored in the Password2RepeatProperty.
            set { SetValue(Password2RepeatProperty, value); } // store the value into the Password2RepeatProperty.
        }
        public static readonly DependencyProperty Password2RepeatProperty = DependencyProperty.Register("Password2Repeat", typeof(string), typeof(UserPasswordConfigPageViewModel), new UIPropertyMetadata(ConfigPageViewModel.OnPagePropertyChanged));

        #region Constructor
        public UserPasswordConfigPageViewModel(SolneDor.BusinessLogic.HeavyweightEntities.User model) : base(model) {
            IgnoreModified = true;
            PageCaption = Resource1.Configuration_User_Password;
            IgnoreModified = false;
        }
        #endregion Constructor

        #region Override ConfigPageViewModel
        /// <summary>
        /// Called if new data should be loaded from the entities into the viewmodel.
        /// e.g. Initialisation of the viewmodel
        /// </summary>
        /// <param name="entityAgent">Entity Agent</param>
        /// <param name="ignoreModified">Flag if IgnoreModified should be raised during execution</param>
        public override void UpdateViewModel(IEntityAgent entityAgent, bool ignoreModified) {
            base.UpdateViewModel(entityAgent, ignoreModified);
            IgnoreModified = true;
            SolneDor.BusinessLogic.HeavyweightEntities.User user = (SolneDor.BusinessLogic.HeavyweightEntities.User)LayerHeavyweightEntity;
            UseSecurePassword = user.ForceSecurePassword;
            AllowChange = user.AllowPasswordChange;
            // A stored expire time of -1 means expiry is off; any value above -1 turns ForceChange
            // on.
            ForceChange = (user.PassExpireTime > -1);
            // Values below 1 (off or zero) show as 1, so switching expiry on later starts from a
            // usable value.
            if(user.PassExpireTime < 1) {
                ExpireTime = 1;
            } else {
                ExpireTime = user.PassExpireTime;
            }
            LastChange = user.LastPassChange;
            // The change request and all password fields are reset on every load, so no typed
            // password survives a reload.
            ChangePassword = false;
            Password = string.Empty;
            PasswordRepeat = string.Empty;
            UsePassword2 = false;
            Password2 = string.Empty;
            Password2Repeat = string.Empty;
            IgnoreModified = false;
        }
        /// <summary>
        /// Called if changed data should be download into the entities.
        /// e.g. SaveAll
        /// </summary>
        public override void UpdateEntity(IEntityAgent entityAgent) {
            base.UpdateEntity(entityAgent);
            SolneDor.BusinessLogic.HeavyweightEntities.User user = (SolneDor.BusinessLogic.HeavyweightEntities.User)LayerHeavyweightEntity;
            user.ForceSecurePassword = UseSecurePassword;
            user.AllowPasswordChange = AllowChange;
            // Writes -1 when expiry is off, dropping the ExpireTime shown; this is the value
            // UpdateViewModel reads as off.
            user.PassExpireTime = (ForceChange) ? ExpireTime : -1;
            // The change time is set to now only when a new password is being saved; otherwise the
            // loaded value is kept.
            LastChange = (ChangePassword) ? TimeConversion.NowAsLong : LastChange;
            user.LastPassChange = LastChange;
        }

        /// <summary>
        /// Called from SaveAll. Return true if data in viewmodel is valid to convert it into the entities.
        /// </summary>
        /// <returns>True if validation successful; otherwise false</returns>
        public override DataValidResult DataValid() {
            // Nothing is checked unless a password change is requested, so rule edits alone always
            // pass.
            DataValidResult returnValue = new DataValidResult(true);
            if(ChangePassword) {
                // Both entries are compared after trimming, so they match even if only surrounding
                // spaces differ.
                if(Password.Trim() != PasswordRepeat.Trim()) {
                    return new DataValidResult(false, Resource1.PasswordChange_Validation_PasswordsNotEqual);
                }
                // Checked after equality, so two matching blank entries report the missing
                // password rather than a mismatch.
                if(string.IsNullOrWhiteSpace(Password)) {
                    return new DataValidResult(false, Resource1.PasswordChange_Validation_NoPassword);
                }
                // The second password is validated only when it is in use, with the same order of
                // checks as the first.
                if(UsePassword2) {
                    if(Password2.Trim() != Password2Repeat.Trim()) {
                        return new DataValidResult(false, Resource1.PasswordChange_Validation_Passwords2NotEqual);
                    }
                    if(string.IsNullOrWhiteSpace(Password2)) {
                        return new DataValidResult(false, Resource1.PasswordChange_Validation_NoPassword2);
                    }
                }
                // The strength rule is applied only to passwords being set now; the full rule text
                // is appended to the message.
                if(UseSecurePassword) {
                    if(!StringUtils.IsPasswordSecure(Password)) {
                        string message = Resource1.PasswordChange_Validation_PasswordNotSecure + Environment.NewLine + Resource1.PasswordChange_SecurePasswordDefinition;
                        return new DataValidResult(false, message);
                    }
                    if(UsePassword2 && !StringUtils.IsPasswordSecure(Password2)) {
                        string message = Resource1.PasswordChange_Validation_Password2NotSecure + Environment.NewLine + Resource1.PasswordChange_SecurePasswordDefinition;
                        return new DataValidResult(false, message);
                    }
                }
            }

            return returnValue;
        }

        /// <summary>
        /// Set scrollbar behaviour of content. Overwrite in inherited user contentpages
        /// </summary>
        public override ScrollBarVisibility IsResizeable {
            get {
                // Scrollbars are disabled for this page.
                return ScrollBarVisibility.Disabled;
            }
        }
        #endregion Override ConfigPageViewModel
    }
}
