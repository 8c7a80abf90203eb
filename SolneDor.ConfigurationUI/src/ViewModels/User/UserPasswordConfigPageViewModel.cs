/*
 * View model for a user's password settings page. UpdateViewModel copies the user entity into
 * dependency properties, with IgnoreModified switched on around the assignments. It clears any
 * entered passwords and decides whether the current user may change this user's password.
 * DataValid checks the entered passwords when ChangePassword is set. UpdateEntity writes the
 * settings back to the same entity, and stamps LastChange with the current time only when a
 * password change was requested. The permission check depends on the installation's authorization
 * agent: an admin always passes, and a member of group 1022 never does. Anyone else passes only
 * when all of the user's admin rights are types the current user holds.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using SolneDor.BusinessLogic;
using SolneDor.BusinessLogic.HeavyweightEntities;
using SolneDor.Controls;
using SolneDor.Controls.ViewModels.Configuration;
using SolneDor.TextResources;
using SolneDor.Base;
using TimeConversion = SolneDor.Base.TimeConversion;

namespace SolneDor.ConfigurationUI.ViewModels.User
{
    // The entity types, not the configuration pages' namespaces of the same names.
    using Group = SolneDor.BusinessLogic.HeavyweightEntities.Group;

    public class UserPasswordConfigPageViewModel : UserConfigPageViewModel
    {
        #region Properties
        /// <summary>
        /// Each page setting registered here sends its changes to the shared OnPagePropertyChanged
        /// handler.
        /// </summary>
        public static readonly DependencyProperty UseSecurePasswordProperty = DependencyProperty.Register("UseSecurePassword", typeof(bool), typeof(UserPasswordConfigPageViewModel), new UIPropertyMetadata(OnPagePropertyChanged));
        public bool UseSecurePassword
        {
            get { return (bool)GetValue(UseSecurePasswordProperty); }
            set { SetValue(UseSecurePasswordProperty, value); }
        }

        public static readonly DependencyProperty AllowChangeProperty = DependencyProperty.Register("AllowChange", typeof(bool), typeof(UserPasswordConfigPageViewModel), new UIPropertyMetadata(OnPagePropertyChanged));
        public bool AllowChange
        {
            get { return (bool)GetValue(AllowChangeProperty); }
            set { SetValue(AllowChangeProperty, value); }
        }

        public static readonly DependencyProperty ForceChangeProperty = DependencyProperty.Register("ForceChange", typeof(bool), typeof(UserPasswordConfigPageViewModel), new UIPropertyMetadata(OnPagePropertyChanged));
        public bool ForceChange
        {
            get { return (bool)GetValue(ForceChangeProperty); }
            set { SetValue(ForceChangeProperty, value); }
        }

        public static readonly DependencyProperty ExpireTimeProperty = DependencyProperty.Register(
            "ExpireTime", typeof(int), typeof(UserPasswordConfigPageViewModel), new UIPropertyMetadata(OnPagePropertyChanged));
        public int ExpireTime
        {
            get { return (int) GetValue(ExpireTimeProperty); }
            set { SetValue(ExpireTimeProperty, value); }
        }

        public static readonly DependencyProperty LastChangeProperty = DependencyProperty.Register(
            "LastChange", typeof(long), typeof(UserPasswordConfigPageViewModel), new UIPropertyMetadata(0L, OnLastChangeChange));
        public long LastChange
        {
            get { return (long) GetValue(LastChangeProperty); }
            set { SetValue(LastChangeProperty, value); }
        }

        public static readonly DependencyProperty LastChangeAsStringProperty = DependencyProperty.Register(
            "LastChangeAsString", typeof(string), typeof(UserPasswordConfigPageViewModel));

        static void OnLastChangeChange(DependencyObject source, DependencyPropertyChangedEventArgs e)
        {
            OnPagePropertyChanged(source, e);
        }

        /// <summary>
        /// A plain field, not a dependency property, so notification is raised by hand and only
        /// when the value actually changes.
        /// </summary>
        private bool _changePasswordEnabled;
        public bool ChangePasswordEnabled
        {
            get { return _changePasswordEnabled; }
            set
            {
                if (_changePasswordEnabled != value)
                {
                    _changePasswordEnabled = value;
                    OnPropertyChanged(false, "ChangePasswordEnabled");
                }
            }
        }
        public static readonly DependencyProperty ChangePasswordProperty = DependencyProperty.Register("ChangePassword", typeof(bool), typeof(UserPasswordConfigPageViewModel), new UIPropertyMetadata(OnPagePropertyChanged));
        public bool ChangePassword
        {
            get { return (bool)GetValue(ChangePasswordProperty); }
            set { SetValue(ChangePasswordProperty, value); }
        }

        public static readonly DependencyProperty PasswordProperty = DependencyProperty.Register("Password", typeof(string), typeof(UserPasswordConfigPageViewModel), new UIPropertyMetadata(OnPagePropertyChanged));
        public string Password
        {
            get { return (string)GetValue(PasswordProperty); }
            set { SetValue(PasswordProperty, value); }
        }

        public static readonly DependencyProperty PasswordRepeatProperty = DependencyProperty.Register("PasswordRepeat", typeof(string), typeof(UserPasswordConfigPageViewModel), new UIPropertyMetadata(OnPagePropertyChanged));
        public string PasswordRepeat
        {
            get { return (string)GetValue(PasswordRepeatProperty); }
            set { SetValue(PasswordRepeatProperty, value); }
        }

        public static readonly DependencyProperty UsePassword2Property = DependencyProperty.Register("UsePassword2", typeof(bool), typeof(UserPasswordConfigPageViewModel), new UIPropertyMetadata(OnPagePropertyChanged));
        public bool UsePassword2
        {
            get { return (bool)GetValue(UsePassword2Property); }
            set { SetValue(UsePassword2Property, value); }
        }

        public static readonly DependencyProperty Password2Property = DependencyProperty.Register("Password2", typeof(string), typeof(UserPasswordConfigPageViewModel), new UIPropertyMetadata(OnPagePropertyChanged));
        public string Password2
        {
            get { return (string)GetValue(Password2Property); }
            set { SetValue(Password2Property, value); }
        }

        public static readonly DependencyProperty Password2RepeatProperty = DependencyProperty.Register("Password2Repeat", typeof(string), typeof(UserPasswordConfigPageViewModel), new UIPropertyMetadata(OnPagePropertyChanged));
        public string Password2Repeat
        {
            get { return (string)GetValue(Password2RepeatProperty); }
            set { SetValue(Password2RepeatProperty, value); }
        }

        public UserPasswordConfigPageViewModel(SolneDor.BusinessLogic.HeavyweightEntities.User model)
            : base(model)
        {
            IgnoreModified = true;
            PageCaption = TextResources.Resource1.Configuration_User_Password;

            // IgnoreModified is true while this is set, and only the field is assigned, so no
            // IsNormalUser notification is raised. Users with Active Directory support are not
            // normal users.
            _isNormalUser = !model.UseActiveDirectorySupport;

            IgnoreModified = false;
        }

        #endregion

        public override void UpdateViewModel(IEntityAgent entityAgent, bool ignoreModified)
        {
            base.UpdateViewModel(entityAgent, ignoreModified);

            // IgnoreModified stays true from here until the end of the method, covering every
            // property assignment below.
            IgnoreModified = true;

            BusinessLogic.HeavyweightEntities.User model = (BusinessLogic.HeavyweightEntities.User)LayerHeavyweightEntity;

            UseSecurePassword = model.ForceSecurePassword;
            AllowChange = model.AllowPasswordChange;
            // A stored PassExpireTime of -1 means no forced change. UpdateEntity writes -1 back
            // whenever ForceChange is off.
            ForceChange = (model.PassExpireTime > -1);

            _isNormalUser = !model.UseActiveDirectorySupport;

            // The shown expiry is never below 1: a stored -1 or 0 displays as 1, and 30 displays
            // as 30.
            if (model.PassExpireTime < 1)
                ExpireTime = 1;
            else
                ExpireTime = (int)model.PassExpireTime;
            LastChange = model.LastPassChange;

            // The password inputs are reset on every load, so nothing typed earlier survives a
            // reload.
            ChangePassword = false;
            Password = string.Empty;
            PasswordRepeat = string.Empty;
            UsePassword2 = false;
            Password2 = string.Empty;
            Password2Repeat = string.Empty;

            // The authorization agent comes from the installation that the entity agent belongs
            // to.
            IAuthorizationAgent authAgent = InstallationManager.GetInstance().GetInstallationFacade(entityAgent.InstallationID).AuthAgent;
            // Assigns the field directly, so no ChangePasswordEnabled notification is raised here.
            _changePasswordEnabled = IsPasswordChangedEnabled(model, authAgent);
            IgnoreModified = false;
        }

        /// <summary>
        /// The checks run in a fixed order: an admin current user always passes, even for a member
        /// of group 1022. Otherwise membership in that group denies, and only after that are the
        /// rights compared.
        /// </summary>
        public bool IsPasswordChangedEnabled(SolneDor.BusinessLogic.HeavyweightEntities.User selectedUser, IAuthorizationAgent authAgent)
        {
            if (authAgent.CurrentUserIsAdmin)
            {
                return true;
            }

            if (IsUserInAdminGroup(selectedUser, authAgent))
            {
                return false;
            }

            // TrueForAll on an empty list is true. A user with no admin rights, either direct or
            // through groups, is therefore changeable. A user holding one admin right type that
            // the current user lacks is not.
            return GetAdministrativeRightsOfUser(selectedUser, authAgent).TrueForAll(r => authAgent.GetAllValidRightTypesForCurrentUser().Contains(r.Type));
        }

        private bool IsUserInAdminGroup(SolneDor.BusinessLogic.HeavyweightEntities.User selectedUser, IAuthorizationAgent authAgent)
        {
            // If GetGroupsOfUser returns null, the null-conditional yields null, which compares
            // equal to null, so the result is false.
            return authAgent.GetGroupsOfUser(selectedUser.ID)?.FirstOrDefault(g => g.ID == 1022L) != null;
        }

        private List<Right> GetAdministrativeRightsOfUser(SolneDor.BusinessLogic.HeavyweightEntities.User selectedUser, IAuthorizationAgent authAgent)
        {
            List<Right> rights = new List<Right>();
            // Collects the user's own admin rights plus those of each group, keeping duplicates.
            // Duplicates do not affect the TrueForAll check.
            rights.AddRange(selectedUser.Rights.Where(r => RightTypeExtensions.AdminRights.Contains(r.Type)));
            foreach (Group group in authAgent.GetGroupsOfUser(selectedUser.ID))
            {
                rights.AddRange(group.Rights.Where(r => RightTypeExtensions.AdminRights.Contains(r.Type)));
            }

            return rights;
        }

        public override void UpdateEntity(IEntityAgent entityAgent)
        {
            base.UpdateEntity(entityAgent);

            BusinessLogic.HeavyweightEntities.User model = (BusinessLogic.HeavyweightEntities.User)LayerHeavyweightEntity;
            model.ForceSecurePassword = UseSecurePassword;
            model.AllowPasswordChange = AllowChange;
            // With ForceChange off, -1 is stored; with it on, the displayed ExpireTime is stored,
            // for example 30.
            model.PassExpireTime = ForceChange ? ExpireTime : -1;
            // Assigns through the dependency property, so a new timestamp also triggers
            // OnLastChangeChange. Without a requested change, the loaded value is written back
            // unchanged.
            LastChange = ChangePassword ? TimeConversion.NowAsLong : LastChange;
            model.LastPassChange = LastChange;
        }

        public override DataValidResult DataValid()
        {
            DataValidResult result = new DataValidResult(true);

            // Nothing is checked unless a password change is requested. Each check returns its own
            // message on the first failure. Password and PasswordRepeat must be non-null here;
            // UpdateViewModel sets them to empty strings.
            if (ChangePassword)
            {
                // Equality is tested on trimmed text before emptiness. " abc" and "abc " therefore
                // match. An entry of "  " against "" passes this test and then fails as no
                // password.
                if (Password.Trim() != PasswordRepeat.Trim())
                {
                    return new DataValidResult(false, SolneDor.TextResources.Resource1.PasswordChange_Validation_PasswordsNotEqual);
                }

                if (string.IsNullOrWhiteSpace(Password))
                {
                    return new DataValidResult(false, SolneDor.TextResources.Resource1.PasswordChange_Validation_NoPassword);
                }

                // The second password gets the same equality-then-empty checks, but only when
                // UsePassword2 is set.
                if (UsePassword2)
                {
                    if (Password2.Trim() != Password2Repeat.Trim())
                    {
                        return new DataValidResult(false, SolneDor.TextResources.Resource1.PasswordChange_Validation_Passwords2NotEqual);
                    }

                    if (string.IsNullOrWhiteSpace(Password2))
                    {
                        return new DataValidResult(false, SolneDor.TextResources.Resource1.PasswordChange_Validation_NoPassword2);
                    }
                }

                if (UseSecurePassword)
                {
                    // The strength test receives the untrimmed Password, even though equality was
                    // compared after trimming.
                    if (!StringUtils.IsPasswordSecure(Password))
                    {
                        // The error text and the secure-password definition are joined with a
                        // newline, so they show as two lines.
                        string message = SolneDor.TextResources.Resource1.PasswordChange_Validation_PasswordNotSecure + Environment.NewLine + SolneDor.TextResources.Resource1.PasswordChange_SecurePasswordDefinition;
                        return new DataValidResult(false, message);
                    }

                    if (UsePassword2 && !StringUtils.IsPasswordSecure(Password2))
                    {
                        string message = SolneDor.TextResources.Resource1.PasswordChange_Validation_Password2NotSecure + Environment.NewLine + SolneDor.TextResources.Resource1.PasswordChange_SecurePasswordDefinition;
                        return new DataValidResult(false, message);
                    }
                }
            }
            return result;
        }

        public override global::System.Windows.Controls.ScrollBarVisibility IsResizeable
        {
            get
            {
                // This page reports disabled scroll bar visibility through IsResizeable.
                return global::System.Windows.Controls.ScrollBarVisibility.Disabled;
            }
        }

        #region Properties

        private bool _isNormalUser;

        public bool IsNormalUser
        {
            get { return _isNormalUser; }
            // Unlike ChangePasswordEnabled, this setter raises a notification on every set, even
            // when the value is unchanged.
            set
            {
                _isNormalUser = value;
                OnPropertyChanged(false, "IsNormalUser");
            }
        }
        #endregion
    }
}
