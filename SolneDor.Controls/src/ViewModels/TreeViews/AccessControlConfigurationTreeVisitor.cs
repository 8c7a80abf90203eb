/*
 * Configures the access-control tree in configuration mode as a single non-flat root built from
 * the current branch. Create and delete are gated by the hardware-init right, drag-and-drop by the
 * hardware right, and copy and multi-selection are always off. Creation hands off to the shared
 * new-hardware view for the access-system category. Deletion defers to the base class and then
 * announces an event. Access-control systems that still have physical children get their own
 * delete confirmation.
 */
using SolneDor.Base;
using SolneDor.Base.Configuration;
using SolneDor.BusinessLogic;
using SolneDor.BusinessLogic.HeavyweightEvents;
using SolneDor.TextResources;
using System;
using System.Collections.Generic;

namespace SolneDor.Controls.ViewModels.TreeViews
{
    class AccessControlConfigurationTreeVisitor : DefaultConfigurationTreeVisitor
    {
        #region TreeBehaviourProperties

        public override bool IsFlat
        {
            get
            {
                return false;
            }
        }

        public override bool IsCreateEnabled
        {
            get
            {
                // Both the entity/right combination and the current user's own right must pass;
                // failing either one disables creation.
                return EntityRightCombinationValid(RightUtils.RIGHT_HARDWARE_INIT) &&
                       CurrentUserHasRight(RightUtils.RIGHT_HARDWARE_INIT);
            }
        }

        public override bool IsDeleteEnabled
        {
            get
            {
                return EntityRightCombinationValid(RightUtils.RIGHT_HARDWARE_INIT) &&
                       CurrentUserHasRight(RightUtils.RIGHT_HARDWARE_INIT);
            }
        }

        public override bool IsCopyEnabled
        {
            get
            {
                return false;
            }
        }

        public override bool IsMultiEnabled
        {
            get
            {
                return false;
            }
        }

        public override bool IsDragDropEnabled
        {
            get
            {
                return EntityRightCombinationValid(RightUtils.RIGHT_HARDWARE) &&
                       CurrentUserHasRight(RightUtils.RIGHT_HARDWARE);
            }
        }

        #endregion

        #region Public methods

        /// <summary>
        /// Runs the base deletion first and announces a VideoSourceDeleted event only when it
        /// returned true. The event records the deleting user, the host's IP address and the
        /// deleted entity's ID and name, and its EventID comes from the entity agent's NextId. A
        /// false base result is passed straight back without an event.
        /// </summary>
        public override bool DeleteEntity(LightweightEntity entity)
        {
            if (base.DeleteEntity(entity))
            {
                InstallationFacade installation = InstallationManager.GetInstance().GetInstallation(CurrentInstallationID);

                VideoSourceDeleted videoSourceDeleted = new VideoSourceDeleted();
                videoSourceDeleted.InstallationID = this.CurrentEntityAgent.InstallationID;
                videoSourceDeleted.EventID = this.CurrentEntityAgent.NextId;
                videoSourceDeleted.Time = DateTime.Now;
                videoSourceDeleted.CauseID = installation.AuthAgent.CurrentUserID;
                videoSourceDeleted.SolneDorUser = installation.AuthAgent.GetUser(installation.AuthAgent.CurrentUserID).Name;
                videoSourceDeleted.SourceID = entity.ID;
                videoSourceDeleted.VideoSourceName = entity.Name;
                videoSourceDeleted.IpAddress = EnvironmentUtils.GetIPAddress();
                videoSourceDeleted.ActiveDirectoryUser = installation.AuthAgent.CurrentUserActiveDirectoryName;
                installation.Announce(videoSourceDeleted);
                return true;
            }
            return false;
        }

        #endregion

        #region Protected methods

        /// <summary>
        /// Yields exactly one root, the current branch, so the whole branch hierarchy is shown
        /// beneath it.
        /// </summary>
        protected override IEnumerable<LightweightEntity> FindRootModels()
        {
            yield return this.FindBranch();
        }

        public override void CreateNewEntity()
        {
            // The current branch is passed so the new hardware is created there, fixed to the
            // access-system category.
            ApplicationViewModel.ViewModel.ShowNewHardwareView(this.CurrentBranchID, HardwareCategory.AccessSystem);
        }

        public override void CopyEntity(LightweightEntity entity, bool openConfigPage)
        {

        }

        protected override VmsDialogResult ShowDeleteWarning(LightweightEntity entity)
        {
            // The custom warning applies only when the entity agent matches the entity's type
            // against AccessControlSystem and the entity still has physical children; every other
            // entity gets the base warning.
            if (this.CurrentEntityAgent.IsEqualOrSubtypeOf(EntityType.AccessControlSystem, entity.Type) &&
                entity.GetPhysicalChildren().Count > 0)
            {
                string message = string.Format(Resource1.WarningDeleteAccessControl, entity.LocalizedName);
                string checkBoxText = Resource1.Common_NeverShowAgain;
                bool ask = ConfigurationManager.Conf.AskDelete;
                // The ask flag goes in by reference so the dialog can change it through its
                // checkbox, and its negation is then written back to the AskDelete setting.
                var result = VmsDialogs.ShowQuestion(message, string.Empty, false, checkBoxText, ref ask);
                ConfigurationManager.Conf.AskDelete = !ask;
                return result;
            }
            return base.ShowDeleteWarning(entity);
        }

        #endregion
    }
}
