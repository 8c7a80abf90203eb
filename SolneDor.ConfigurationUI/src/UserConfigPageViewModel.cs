/*
 * Two view models for a user's configuration page, turning a User entity's group memberships and
 * right options into bindable WPF dependency properties. On
 * UserConfigPageViewModel.UpdateViewModel the base state is loaded, the group list is rebuilt, and
 * IsAdministrator is derived from two flags: the user's own ID and selection of the group with ID
 * 1022. UserRightOptionsConfigPageViewModel relies on that order, reading IsAdministrator in
 * LoadRights only after the base update has run. UpdateEntity writes the options back, forcing
 * them off for administrators and converting minutes back to milliseconds.
 */
using System;
using System.Windows;
using SolneDor.Controls;
using SolneDor.Base;
using SolneDor.TextResources;
using SolneDor.BusinessLogic.BinaryDataTransfer;
using SolneDor.BusinessLogic.HeavyweightEntities;

namespace SolneDor.ConfigurationUI
{
    public class UserConfigPageViewModel : ConfigPageViewModel
    {
        /// <summary>
        /// Invoked first on every group change, before the administrator flags are recomputed.
        /// </summary>
        protected Action OnGroupsChangeCallback;
        /// <summary>
        /// Filter for which groups the group list includes when it is built; a null filter admits
        /// every group.
        /// </summary>
        public Func<Group, bool> AddGroupOnInitGUI;

        /// <summary>
        /// Derived value: it is only set from the two change handlers and UpdateViewModel, as
        /// IsAdministratorUser OR IsAdministratorGroupMember.
        /// </summary>
        public static readonly DependencyProperty IsAdministratorProperty = DependencyProperty.Register("IsAdministrator", typeof(bool), typeof(UserConfigPageViewModel), new UIPropertyMetadata(false));
        public bool IsAdministrator
        {
            get { return (bool)GetValue(IsAdministratorProperty); }
            set { SetValue(IsAdministratorProperty, value); }
        }

        public static readonly DependencyProperty IsAdministratorUserProperty = DependencyProperty.Register("IsAdministratorUser", typeof(bool), typeof(UserConfigPageViewModel), new UIPropertyMetadata(false, OnIsAdministratorUserChange));
        public bool IsAdministratorUser
        {
            get { return (bool)GetValue(IsAdministratorUserProperty); }
            set { SetValue(IsAdministratorUserProperty, value); }
        }
        /// <summary>
        /// Dependency property callbacks fire only when the value actually changes, so setting the
        /// same value again does not recompute IsAdministrator.
        /// </summary>
        private static void OnIsAdministratorUserChange(DependencyObject source, DependencyPropertyChangedEventArgs e)
        {
            UserConfigPageViewModel vm = source as UserConfigPageViewModel;
            vm.OnIsAdministratorUserChange();
        }
        protected virtual void OnIsAdministratorUserChange()
        {
            IsAdministrator = IsAdministratorUser || IsAdministratorGroupMember;
        }

        public static readonly DependencyProperty IsAdministratorGroupMemberProperty = DependencyProperty.Register("IsAdministratorGroupMember", typeof(bool), typeof(UserConfigPageViewModel), new UIPropertyMetadata(false, OnIsAdministratorGroupMemberChange));
        public bool IsAdministratorGroupMember
        {
            get { return (bool)GetValue(IsAdministratorGroupMemberProperty); }
            set { SetValue(IsAdministratorGroupMemberProperty, value); }
        }
        private static void OnIsAdministratorGroupMemberChange(DependencyObject source, DependencyPropertyChangedEventArgs e)
        {
            UserConfigPageViewModel vm = source as UserConfigPageViewModel;
            vm.OnIsAdministratorGroupMemberChange();
        }
        protected virtual void OnIsAdministratorGroupMemberChange()
        {
            IsAdministrator = IsAdministratorUser || IsAdministratorGroupMember;
        }

        public GroupListViewModel Groups { get; private set; }

        /// <summary>
        /// Passed to GroupListViewModel as its change callback, so selecting or clearing the group
        /// with ID 1022 updates IsAdministratorGroupMember and, through its callback,
        /// IsAdministrator.
        /// </summary>
        private void GroupsChange()
        {
            if (OnGroupsChangeCallback != null)
                OnGroupsChangeCallback();

            // Find returns null when the group is not in the list, for example when
            // AddGroupOnInitGUI filtered it out, which counts as not a member.
            GroupViewModel adminGroup = Groups.Elements.Find(g => g.ID == 1022L);
            IsAdministratorGroupMember = adminGroup != null && adminGroup.IsSelected;
        }


        public UserConfigPageViewModel()
        {
            IgnoreModified = true; // Ignore during initialization
            IgnoreModified = false;
        }
        public override void UpdateViewModel()
        {
            base.UpdateViewModel();
            // Set after base.UpdateViewModel and held until the end, so the property writes below
            // do not mark the page modified.
            IgnoreModified = true;

            // set some properties
            Groups = new GroupListViewModel(
                (User)LayerHeavyweightEntity,
                g => AddGroupOnInitGUI == null || AddGroupOnInitGUI(g),
                GroupsChange);

            // LayerHeavyweightEntity is cast to User above, so it must be a User by this point.
            IsAdministratorUser = LayerHeavyweightEntity.ID == 1001L;

            // Repeats the check in GroupsChange, because building the list alone does not set this
            // flag here.
            GroupViewModel adminGroup = Groups.Elements.Find(g => g.ID == 1022L);
            IsAdministratorGroupMember = adminGroup != null && adminGroup.IsSelected;

            IgnoreModified = false;
        }
    }

	public class UserRightOptionsConfigPageViewModel : UserConfigPageViewModel
	{
		public static readonly DependencyProperty UserCommentNecessaryForArchiveModeProperty = DependencyProperty.Register("UserCommentNecessaryForArchiveMode", typeof(bool), typeof(UserRightOptionsConfigPageViewModel), new UIPropertyMetadata(OnPagePropertyChanged));
		public bool UserCommentNecessaryForArchiveMode
		{
			get { return (bool)GetValue(UserCommentNecessaryForArchiveModeProperty); }
			set { SetValue(UserCommentNecessaryForArchiveModeProperty, value); }
		}

        public static readonly DependencyProperty UseArchiveRestrictionTimeProperty = DependencyProperty.Register("UseArchiveRestrictionTime", typeof(bool), typeof(UserRightOptionsConfigPageViewModel), new UIPropertyMetadata(OnPagePropertyChanged));
        public bool UseArchiveRestrictionTime
        {
            get { return (bool)GetValue(UseArchiveRestrictionTimeProperty); }
            set { SetValue(UseArchiveRestrictionTimeProperty, value); }
        }

        public static readonly DependencyProperty ArchiveRestrictionTimeProperty = DependencyProperty.Register("ArchiveRestrictionTime", typeof(long), typeof(UserRightOptionsConfigPageViewModel), new UIPropertyMetadata(OnPagePropertyChanged));
        public long ArchiveRestrictionTime
        {
            get { return (long)GetValue(ArchiveRestrictionTimeProperty); }
            set { SetValue(ArchiveRestrictionTimeProperty, value); }
        }

        public static readonly DependencyProperty UseSecureExportPasswordProperty = DependencyProperty.Register("UseSecureExportPassword", typeof(bool), typeof(UserRightOptionsConfigPageViewModel), new UIPropertyMetadata(OnPagePropertyChanged));
        public bool UseSecureExportPassword
        {
            get { return (bool)GetValue(UseSecureExportPasswordProperty); }
            set { SetValue(UseSecureExportPasswordProperty, value); }
        }

		public UserRightOptionsConfigPageViewModel()
		{
			IgnoreModified = true; // Ignore during initialization
			PageCaption = Resource1.Configuration_User_RightOptions;
			IgnoreModified = false;
		}
		public override void UpdateViewModel()
		{
			// Must run first: it recomputes IsAdministrator, which LoadRights reads.
			base.UpdateViewModel();
			IgnoreModified = true;

            LoadRights();

			IgnoreModified = false;
		}
        public void LoadRights()
        {
            // A stored time of zero or less means no restriction. The stored value is in
            // milliseconds and is truncated to whole minutes, e.g. 150000 ms becomes 2 minutes.
            UseArchiveRestrictionTime = !IsAdministrator && ((User)LayerHeavyweightEntity).RestrictArchiveTime > 0;
            if (UseArchiveRestrictionTime)
                ArchiveRestrictionTime = ((User)LayerHeavyweightEntity).RestrictArchiveTime / (1000 * 60);
            else
                ArchiveRestrictionTime = 0;

            // For administrators every option is shown as off, whatever the entity holds.
            if (IsAdministrator)
                UseSecureExportPassword = false;
            else
                UseSecureExportPassword = ((User)LayerHeavyweightEntity).ForceSecureExportPassword;

            if (IsAdministrator)
            {
                UserCommentNecessaryForArchiveMode = false;
            }
            else
            {
                UserCommentNecessaryForArchiveMode = ((User)LayerHeavyweightEntity).CommentNecessaryForArchiveMode;
            }
        }
        /// <summary>
        /// Enabling the restriction with zero or a negative number of minutes is rejected before
        /// the base checks run.
        /// </summary>
        public override DataValidResult DataValid()
        {
            if (UseArchiveRestrictionTime && ArchiveRestrictionTime <= 0)
                return new DataValidResult(false,
                    string.Format(Resource1.Common_InvalidEntry, Resource1.Configuration_User_ArchiveRestrictionTime) + Environment.NewLine +
                    Resource1.ClientConfigNegative);

            return base.DataValid();
        }
        public override void UpdateEntity()
        {
            base.UpdateEntity();

            // Administrators and disabled restrictions are stored as -1; otherwise minutes become
            // milliseconds, e.g. 5 becomes 300000. Only positive stored values count as enabled
            // when loading again.
            if (IsAdministrator || UseArchiveRestrictionTime == false)
                ((User)LayerHeavyweightEntity).RestrictArchiveTime = -1L;
            else
                ((User)LayerHeavyweightEntity).RestrictArchiveTime = ArchiveRestrictionTime * 60 * 1000; // minutes (gui) to milliseconds (clientmeta)

            // Mirrors LoadRights: administrators are stored with the option off, so this
            // round-trip keeps what the page shows.
            if (IsAdministrator == true)
            {
                ((User)LayerHeavyweightEntity).ForceSecureExportPassword = false;
            }
            else
            {
                ((User)LayerHeavyweightEntity).ForceSecureExportPassword = UseSecureExportPassword;
            }

            // Same rule for the archive-mode comment requirement: administrators are stored with
            // it off.
            if (IsAdministrator == true)
            {
                ((User)LayerHeavyweightEntity).CommentNecessaryForArchiveMode = false;
            }
            else
            {
                ((User)LayerHeavyweightEntity).CommentNecessaryForArchiveMode = UserCommentNecessaryForArchiveMode;
            }
        }
	}
}
