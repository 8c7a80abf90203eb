/*
 * Binds a group's archive-time limit, comment requirement, secure export password and Active
 * Directory options to a configuration page, and converts them to and from the Group entity.
 * UpdateViewModel calls base first and then LoadRights, which reads the Group into the dependency
 * properties. UpdateEntity calls base first and then writes the properties back. Administrator
 * groups always load and save the archive limit, comment requirement and export password as off.
 * Active Directory support can only load as on when the installation's current license enables it.
 */
using SolneDor.Controls;
using SolneDor.BusinessLogic;
using SolneDor.BusinessLogic.LightweightEntities;
using SolneDor.BusinessLogic.HeavyweightEntities;
using System.Windows;
using SolneDor.TextResources;
using System.Windows.Controls;

namespace SolneDor.ConfigurationUI
{
    /// <summary>
    /// Every editable property registers OnPagePropertyChanged, so user edits reach the base page's
    /// change handling.
    /// </summary>
    public class GroupRightOptionsConfigPageViewModel : GroupConfigPageViewModel
    {
        public static readonly DependencyProperty GroupCommentNecessaryForArchiveModeProperty =
            DependencyProperty.Register("GroupCommentNecessaryForArchiveMode", typeof(bool), typeof(GroupRightOptionsConfigPageViewModel),
                new UIPropertyMetadata(new PropertyChangedCallback(OnPagePropertyChanged)));

        public static readonly DependencyProperty UseArchiveRestrictionTimeProperty =
            DependencyProperty.Register("UseArchiveRestrictionTime", typeof(bool), typeof(GroupRightOptionsConfigPageViewModel),
                new UIPropertyMetadata(new PropertyChangedCallback(OnPagePropertyChanged)));

        /// <summary>
        /// Held in minutes here, while the Group stores the limit in milliseconds.
        /// </summary>
        public static readonly DependencyProperty ArchiveRestrictionTimeProperty =
            DependencyProperty.Register("ArchiveRestrictionTime", typeof(long), typeof(GroupRightOptionsConfigPageViewModel),
                new UIPropertyMetadata(new PropertyChangedCallback(OnPagePropertyChanged)));

        /// <summary>
        /// Set only from the license in LoadRights and registered with no change callback, so
        /// changing it does not go through OnPagePropertyChanged.
        /// </summary>
        public static readonly DependencyProperty ActiveDirectorySupportAvailableProperty =
            DependencyProperty.Register("ActiveDirectorySupportAvailable", typeof(bool), typeof(GroupRightOptionsConfigPageViewModel), 
                new UIPropertyMetadata(false));

        public static readonly DependencyProperty UseActiveDirectorySupportProperty =
            DependencyProperty.Register("UseActiveDirectorySupport", typeof(bool), typeof(GroupRightOptionsConfigPageViewModel),
                new UIPropertyMetadata(new PropertyChangedCallback(OnPagePropertyChanged)));

        public static readonly DependencyProperty UseSecureExportPasswordProperty =
            DependencyProperty.Register("UseSecureExportPassword", typeof(bool), typeof(GroupRightOptionsConfigPageViewModel), 
                new UIPropertyMetadata(new PropertyChangedCallback(OnPagePropertyChanged)));

        public bool GroupCommentNecessaryForArchiveMode
        {
            set { SetValue(GroupCommentNecessaryForArchiveModeProperty, value); }
            get { return (bool)GetValue(GroupCommentNecessaryForArchiveModeProperty); }
        }

        public bool UseArchiveRestrictionTime
        {
            set { SetValue(UseArchiveRestrictionTimeProperty, value); }
            get { return (bool)GetValue(UseArchiveRestrictionTimeProperty); }
        }

        public long ArchiveRestrictionTime
        {
            set { SetValue(ArchiveRestrictionTimeProperty, value); }
            get { return (long)GetValue(ArchiveRestrictionTimeProperty); }
        }

        public bool ActiveDirectorySupportAvailable
        {
            set { SetValue(ActiveDirectorySupportAvailableProperty, value); }
            get { return (bool)GetValue(ActiveDirectorySupportAvailableProperty); }
        }

        public bool UseActiveDirectorySupport
        {
            set { SetValue(UseActiveDirectorySupportProperty, value); }
            get { return (bool)GetValue(UseActiveDirectorySupportProperty); }
        }

        public bool UseSecureExportPassword
        {
            set { SetValue(UseSecureExportPasswordProperty, value); }
            get { return (bool)GetValue(UseSecureExportPasswordProperty); }
        }

        public GroupRightOptionsConfigPageViewModel()
        {
            // IgnoreModified is raised only for the caption assignment, the same way
            // UpdateViewModel wraps LoadRights.
            IgnoreModified = true;
            PageCaption = Resource1.Configuration_Group_RightOptions;
            IgnoreModified = false;
        }

        public override void UpdateViewModel()
        {
            base.UpdateViewModel();
            // LoadRights sets properties that fire OnPagePropertyChanged, so the flag stays raised
            // across the whole load and is cleared afterwards.
            IgnoreModified = true;
            LoadRights();
            IgnoreModified = false;
        }

        public void LoadRights()
        {
            Group group = (Group)this.LayerHeavyweightEntity;

            // A stored value of zero or below, such as the -1 that UpdateEntity writes, loads as
            // no limit.
            UseArchiveRestrictionTime = !this.IsAdministrator && group.RestrictArchiveTime > 0;

            if (UseArchiveRestrictionTime)
                ArchiveRestrictionTime = group.RestrictArchiveTime / (1000 * 60);
            else
                ArchiveRestrictionTime = 0;

            License license = InstallationManager.GetInstance().GetInstallation(LayerLightweightEntity.InstallationID).LicenseAgent.CurrentLicense;
            // A null license counts the same as a license without Active Directory login.
            ActiveDirectorySupportAvailable = license != null ? license.EnableActiveDirectoryLogin : false;

            if (ActiveDirectorySupportAvailable)
                UseActiveDirectorySupport = group.UseActiveDirectorySupport;
            else
                UseActiveDirectorySupport = false;

            if (this.IsAdministrator)
                UseSecureExportPassword = false;
            else
                UseSecureExportPassword = ((Group)LayerHeavyweightEntity).ForceSecureExportPassword;

            if (this.IsAdministrator)
                GroupCommentNecessaryForArchiveMode = false;
            else
                GroupCommentNecessaryForArchiveMode = group.CommentNecessaryForArchiveMode;
        }

        public override void UpdateEntity()
        {
            base.UpdateEntity();

            // -1 marks the limit as off. Otherwise minutes become milliseconds: 5 becomes 300000.
            // If the box is ticked with 0 minutes, 0 is stored, and LoadRights reads that back as
            // no limit.
            if (this.IsAdministrator || !UseArchiveRestrictionTime)
                ((Group)LayerHeavyweightEntity).RestrictArchiveTime = -1;
            else
                ((Group)LayerHeavyweightEntity).RestrictArchiveTime = ArchiveRestrictionTime * 60 * 1000;

            if (this.IsAdministrator)
                ((Group)LayerHeavyweightEntity).ForceSecureExportPassword = false;
            else
                ((Group)LayerHeavyweightEntity).ForceSecureExportPassword = UseSecureExportPassword;

            if (this.IsAdministrator)
                ((Group)LayerHeavyweightEntity).CommentNecessaryForArchiveMode = false;
            else
                ((Group)LayerHeavyweightEntity).CommentNecessaryForArchiveMode = GroupCommentNecessaryForArchiveMode;            

            ((Group)LayerHeavyweightEntity).UseActiveDirectorySupport = UseActiveDirectorySupport;
        }
    }
}
