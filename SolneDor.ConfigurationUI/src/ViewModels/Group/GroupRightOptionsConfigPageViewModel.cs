/*
 * Edits a group's rights options for one configuration page: an archive time restriction, a
 * required comment for archive mode, Active Directory login, a forced secure export password and
 * manual recording. UpdateViewModel runs the base update and then LoadRights, which copies values
 * from the inherited Group entity and from the installation's current license into the bindable
 * properties. UpdateEntity writes the properties back to the same Group. For administrator groups,
 * loading and saving both override the stored values: restrictions are switched off and manual
 * recording is allowed. IgnoreModified is held true while the properties are filled and set back
 * to false afterwards.
 */
namespace SolneDor.ConfigurationUI.ViewModels.Group
{
    #region Using Directives

    using global::System;

    using GalaSoft.MvvmLight.CommandWpf;

    using SolneDor.BusinessLogic;
    using SolneDor.BusinessLogic.License;
    using SolneDor.BusinessLogic.HeavyweightEntities;
    using SolneDor.TextResources;

    #endregion Using Directives

    /// <summary>
    ///     Holds objects of the properties of group objects which are changeably and bindable
    /// </summary>
    public class GroupRightOptionsConfigPageViewModel : GroupConfigPageViewModel
    {
        #region public Properties

        /// <summary>
        ///     Flag determines if input of a comment is necessary if the archive mode for a camera is activated
        /// </summary>
        public bool GroupCommentNecessaryForArchiveMode
        {
            get { return _groupCommentNecessaryForArchiveMode; }
            set
            {
                // The setter returns early when the value is unchanged, so PropertyChanged fires
                // only on a real change; the other setters below follow the same pattern.
                if (object.Equals(_groupCommentNecessaryForArchiveMode, value))
                {
                    return;
                }

                _groupCommentNecessaryForArchiveMode = value;
                RaisePropertyChanged(() => GroupCommentNecessaryForArchiveMode);
            }
        }

        /// <summary>
        ///     Indicate whether archive restriction is to use or not
        /// </summary>
        public Boolean UseArchiveRestrictionTime
        {
            get { return _useArchiveRestrictionTime; }
            set
            {
                if (object.Equals(_useArchiveRestrictionTime, value))
                {
                    return;
                }
                _useArchiveRestrictionTime = value;
                RaisePropertyChanged(() => UseArchiveRestrictionTime);
            }
        }

        /// <summary>
        ///     Archive restriction time value in minutes
        /// </summary>
        public Int64 ArchiveRestrictionTime
        {
            get { return _archiveRestrictionTime; }
            set
            {
                if (object.Equals(_archiveRestrictionTime, value))
                {
                    return;
                }
                _archiveRestrictionTime = value;
                RaisePropertyChanged(() => ArchiveRestrictionTime);
            }
        }

        /// <summary>
        ///     Checks whether the AD-Suport is available, and available for groups
        /// </summary>
        public bool ActiveDirectorySupportAvailable
        {
            get { return _activeDirectorySupportAvailable; }
            set
            {
                if (object.Equals(_activeDirectorySupportAvailable, value))
                {
                    return;
                }

                _activeDirectorySupportAvailable = value;
                RaisePropertyChanged(() => ActiveDirectorySupportAvailable);
            }
        }

        /// <summary>
        /// LoadRights forces this to false when the license does not enable Active Directory login,
        /// whatever the group has stored.
        /// </summary>
        public bool UseActiveDirectorySupport
        {
            get { return _useActiveDirectorySupport; }
            set
            {
                if (object.Equals(_useActiveDirectorySupport, value))
                {
                    return;
                }

                _useActiveDirectorySupport = value;
                RaisePropertyChanged(() => UseActiveDirectorySupport);
            }
        }

        public bool UseSecureExportPassword
        {
            get { return _useSecureExportPassword; }
            set
            {
                if (object.Equals(_useSecureExportPassword, value))
                {
                    return;
                }
                _useSecureExportPassword = value;
                RaisePropertyChanged(() => UseSecureExportPassword);
            }
        }

        public bool CanManuallyRecord
        {
            get { return _canManuallyRecord; }
            set
            {
                if (object.Equals(_canManuallyRecord, value))
                {
                    return;
                }
                _canManuallyRecord = value;
                RaisePropertyChanged(() => CanManuallyRecord);
            }
        }

        #endregion public Properties

        #region private fields

        /// <summary>
        ///     Flag determines if input of a comment is necessary if the archive mode for a camera is activated
        /// </summary>
        private bool _groupCommentNecessaryForArchiveMode;

        /// <summary>
        ///     Indicate whether archive restriction is to use or not
        /// </summary>
        private bool _useArchiveRestrictionTime;

        /// <summary>
        ///     Archive restriction time value in minutes
        /// </summary>
        private long _archiveRestrictionTime;

        private bool _activeDirectorySupportAvailable;
        private bool _useActiveDirectorySupport;
        private bool _useSecureExportPassword;
        /// <summary>
        /// Starts as true, so manual recording shows as allowed until LoadRights sets a value.
        /// </summary>
        private bool _canManuallyRecord = true;

        #endregion private fields

        #region Initialisation

        /// <summary>
        /// IgnoreModified is held true only while the page caption is assigned.
        /// </summary>
        public GroupRightOptionsConfigPageViewModel()
        {
            IgnoreModified = true;

            PageCaption = Resource1.Configuration_Group_RightOptions;

            IgnoreModified = false;
        }

        #endregion Initialisation


        /// <summary>
        /// The base update runs first. The rights are then loaded with IgnoreModified held true,
        /// whatever value the ignoreModified argument has.
        /// </summary>
        public override void UpdateViewModel(IEntityAgent entityAgent, bool ignoreModified)
        {
            base.UpdateViewModel(entityAgent, ignoreModified);

            IgnoreModified = true;

            LoadRights();

            IgnoreModified = false;
        }

        public void LoadRights()
        {
            // If the inherited entity is not a Group, no property changes.
            Group heavyweightGroup = LayerHeavyweightEntity as Group;
            if (heavyweightGroup != null)
            {
                // The restriction counts as in use only for non-administrator groups with a
                // positive stored value, so a stored -1 or 0 loads as unrestricted.
                UseArchiveRestrictionTime = !IsAdministrator && heavyweightGroup.RestrictArchiveTime > 0;

                if (UseArchiveRestrictionTime)
                {
                    // The entity stores milliseconds and the page shows minutes: 5400000 / 60000
                    // gives 90. Integer division drops any remainder, so 90000 ms loads as 1
                    // minute.
                    ArchiveRestrictionTime = heavyweightGroup.RestrictArchiveTime / 60000L;
                }
                else
                {
                    ArchiveRestrictionTime = 0;
                }

                //check if ad support available for group
                InstallationFacade installation = InstallationManager.GetInstance().GetInstallation(LayerLightweightEntity.InstallationID);
                License currentLicense = installation.LicenseAgent.CurrentLicense;

                // A missing license makes Active Directory support unavailable.
                ActiveDirectorySupportAvailable = currentLicense != null && currentLicense.EnableActiveDirectoryLogin;
                if (ActiveDirectorySupportAvailable)
                {
                    UseActiveDirectorySupport = heavyweightGroup.UseActiveDirectorySupport;
                }
                else
                {
                    UseActiveDirectorySupport = false;
                }

                // For administrators, the secure export password and the archive comment
                // requirement always load as off.
                UseSecureExportPassword = !IsAdministrator && heavyweightGroup.ForceSecureExportPassword;

                GroupCommentNecessaryForArchiveMode = !IsAdministrator && heavyweightGroup.CommentNecessaryForArchiveMode;

                // For administrators, manual recording always loads as allowed, whatever the group
                // stores.
                CanManuallyRecord = IsAdministrator || heavyweightGroup.CanManuallyRecord;
            }
        }

        public override void UpdateEntity(IEntityAgent entityAgent)
        {
            base.UpdateEntity(entityAgent);

            Group heavyweightGroup = LayerHeavyweightEntity as Group;
            if (heavyweightGroup != null)
            {
                // Administrators, or a switched-off restriction, store -1. Otherwise minutes are
                // converted back to milliseconds: 90 × 60 × 1000 gives 5400000. A restriction left
                // on with 0 minutes stores 0, which LoadRights reads back as not in use.
                if (IsAdministrator || !UseArchiveRestrictionTime)
                {
                    heavyweightGroup.RestrictArchiveTime = -1;
                }
                else
                {
                    heavyweightGroup.RestrictArchiveTime = ArchiveRestrictionTime * 60L * 1000L;
                }

                // Like the next two assignments, this repeats the administrator override from
                // LoadRights, so an administrator group is saved with these restrictions off even
                // if the properties were changed after loading.
                heavyweightGroup.ForceSecureExportPassword = !IsAdministrator && UseSecureExportPassword;

                heavyweightGroup.CommentNecessaryForArchiveMode = !IsAdministrator && GroupCommentNecessaryForArchiveMode;

                // Saved without a new license check. When the license lacks Active Directory
                // login, the value was set to false on load and stays false unless it is changed
                // afterwards.
                heavyweightGroup.UseActiveDirectorySupport = UseActiveDirectorySupport;

                // Administrator groups are always saved as allowed to record manually.
                heavyweightGroup.CanManuallyRecord = IsAdministrator || CanManuallyRecord;
            }
        }
    }
}
