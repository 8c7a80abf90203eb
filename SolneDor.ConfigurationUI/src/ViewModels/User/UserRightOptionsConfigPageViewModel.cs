/*
 * Backs a user's right options page: archive restriction, secure export password, comment for
 * archive mode and manual recording. LoadRights copies the model into the bound properties,
 * DataValid requires a positive restriction when one is on, and UpdateEntity writes the values
 * back. The model holds the restriction in milliseconds, while the page shows whole minutes. For
 * administrators, both directions force restrictions off and manual recording on.
 */
using System;
using SolneDor.BusinessLogic;
using SolneDor.BusinessLogic.HeavyweightEntities;
using SolneDor.Controls;
using SolneDor.Controls.ViewModels.Configuration;
using SolneDor.TextResources;
using HeavyweightEntities = SolneDor.BusinessLogic.HeavyweightEntities;

namespace SolneDor.ConfigurationUI.ViewModels.User
{
    public class UserRightOptionsConfigPageViewModel : UserConfigPageViewModel
    {
        #region Properties

        private bool userCommentNecessaryForArchiveMode;
        public bool UserCommentNecessaryForArchiveMode
        {
            get { return userCommentNecessaryForArchiveMode; }
            set
            {
                // Each setter only notifies on a real change, so writing back the same value does
                // not mark the page modified.
                if (value != userCommentNecessaryForArchiveMode)
                {
                    userCommentNecessaryForArchiveMode = value;
                    OnPropertyChanged(false, "UserCommentNecessaryForArchiveMode");
                }
            }
        }

        private bool useArchiveRestrictionTime;
        public bool UseArchiveRestrictionTime
        {
            get { return useArchiveRestrictionTime; }
            set
            {
                if (value != useArchiveRestrictionTime)
                {
                    useArchiveRestrictionTime = value;
                    OnPropertyChanged(false, "UseArchiveRestrictionTime");
                }
            }
        }

        /// <summary>
        /// Restriction in minutes as shown on the page; zero while the restriction is off.
        /// </summary>
        private Int64 archiveRestrictionTime;
        public Int64 ArchiveRestrictionTime
        {
            get { return archiveRestrictionTime; }
            set
            {
                if (value != archiveRestrictionTime)
                {
                    archiveRestrictionTime = value;
                    OnPropertyChanged(false, "ArchiveRestrictionTime");
                }
            }
        }

        private bool useSecureExportPassword;
        public bool UseSecureExportPassword
        {
            get { return useSecureExportPassword; }
            set
            {
                if (value != useSecureExportPassword)
                {
                    useSecureExportPassword = value;
                    OnPropertyChanged(false, "UseSecureExportPassword");
                }
            }
        }

        private bool canManuallyRecord;
        public bool CanManuallyRecord
        {
            get { return canManuallyRecord; }
            set
            {
                if (value != canManuallyRecord)
                {
                    canManuallyRecord = value;
                    OnPropertyChanged(false, "CanManuallyRecord");
                }
            }
        }

        #endregion

        public UserRightOptionsConfigPageViewModel(HeavyweightEntities.User model)
            : base(model)
        {
            // Keeps setting the caption from counting as an edit.
            IgnoreModified = true;

            PageCaption = Resource1.Configuration_User_RightOptions;

            IgnoreModified = false;
        }

        #region Overridden

        public override void UpdateViewModel(IEntityAgent entityAgent, bool ignoreModified)
        {
            base.UpdateViewModel(entityAgent, ignoreModified);

            // Set again because the base call ends with IgnoreModified false.
            IgnoreModified = true;

            // Runs after the base call because IsAdministrator reads GroupsVM, which the base has
            // just rebuilt.
            LoadRights();

            IgnoreModified = false;
        }

        #endregion

        #region Load / Save

        public void LoadRights()
        {
            // Administrators never carry archive restrictions, so every restriction loads as off
            // and manual recording as allowed for them whatever the model holds. A stored value of
            // zero or less also means no restriction.
            UseArchiveRestrictionTime = !IsAdministrator && (Model.RestrictArchiveTime > 0);

            if (UseArchiveRestrictionTime)
            {
                // Integer division from milliseconds: 7,200,000 gives 120 minutes, and 90,000
                // gives 1, dropping the extra 30 seconds.
                ArchiveRestrictionTime = Model.RestrictArchiveTime / 1000 / 60;
            }
            else
            {
                ArchiveRestrictionTime = 0;
            }

            UseSecureExportPassword = !IsAdministrator && (Model.ForceSecureExportPassword);
            UserCommentNecessaryForArchiveMode = !IsAdministrator && (Model.CommentNecessaryForArchiveMode);
            CanManuallyRecord = IsAdministrator || (Model.CanManuallyRecord);
        }

        public override DataValidResult DataValid()
        {
            // A restriction of zero or fewer minutes is rejected while the restriction is on; with
            // it off, any value passes.
            if (UseArchiveRestrictionTime && ArchiveRestrictionTime <= 0)
            {
                // The message joins the invalid-entry text for the restriction field with the
                // negative-value hint on a new line.
                string strMessage = string.Format(Resource1.Common_InvalidEntry, Resource1.Configuration_User_ArchiveRestrictionTime) + Environment.NewLine + Resource1.ClientConfigNegative;

                return new DataValidResult(false, strMessage);
            }

            return base.DataValid();
        }

        public override void UpdateEntity(IEntityAgent entityAgent)
        {
            // IsAdministrator is read from this page's current group ticks at save time, not the
            // value LoadRights saw.
            base.UpdateEntity(entityAgent);

            // set rights
            if (IsAdministrator || !UseArchiveRestrictionTime)
            {
                // -1 stands for no restriction; LoadRights reads any value of zero or less as off.
                Model.RestrictArchiveTime = -1;
            }
            else
            {
                // Minutes back to milliseconds: 120 gives 7,200,000, so whole minutes survive a
                // load and save unchanged.
                Model.RestrictArchiveTime = ArchiveRestrictionTime * 60 * 1000;
            }

            // For an administrator, each restriction is forced off and manual recording on on save,
            // even if the fields were set before the user joined the administrators group.
            Model.ForceSecureExportPassword = !IsAdministrator && UseSecureExportPassword;
            Model.CommentNecessaryForArchiveMode = !IsAdministrator && UserCommentNecessaryForArchiveMode;
            Model.CanManuallyRecord = IsAdministrator || CanManuallyRecord;
        }

        #endregion Load / Save
    }
}
