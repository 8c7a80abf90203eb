/*
 * Drives the video configuration tree, rooted at the branch itself with nested entries, with
 * create, delete, copy and drag and drop tied to the VideoServerWrite right and multi-select
 * allowed. Creating opens the new hardware view for cameras, and copying hands a renamed video
 * server to the copy hardware wizard. Deleting asks an extra question when a video client's server
 * still has other video clients. A confirmed delete clears the external PTZ links of the loaded
 * children and announces a VideoSourceDeleted event carrying the current user's details.
 */
using SolneDor.Base;
using SolneDor.BusinessLogic;
using SolneDor.BusinessLogic.HeavyweightEntities;
using SolneDor.BusinessLogic.HeavyweightEvents;
using SolneDor.TextResources;
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Documents;
using System.Windows.Markup;

namespace SolneDor.Controls.ViewModels.TreeViews
{
    internal class VideoConfigurationConfigurationTreeVisitor : DefaultConfigurationTreeVisitor
    {
        /// <summary>
        /// False, so the tree keeps its hierarchy below the single branch root.
        /// </summary>
        public override bool IsFlat { get => false; }
        public override bool IsCreateEnabled { get => EntityRightCombinationValid(RightType.VideoServerWrite) && CurrentUserHasRight(RightType.VideoServerWrite); }
        public override bool IsDeleteEnabled { get => EntityRightCombinationValid(RightType.VideoServerWrite) && CurrentUserHasRight(RightType.VideoServerWrite); }
        public override bool IsCopyEnabled { get => EntityRightCombinationValid(RightType.VideoServerWrite) && CurrentUserHasRight(RightType.VideoServerWrite); }
        public override bool IsMultiEnabled { get => true; }
        public override bool IsDragDropEnabled { get => EntityRightCombinationValid(RightType.VideoServerWrite) && CurrentUserHasRight(RightType.VideoServerWrite); }

        public override bool DeleteEntity(LightweightEntity entity)
        {
            // The tree is loaded two levels deep so the cameras under the server are included as
            // children. It is loaded before the delete, but the PTZ links are cleared only once the
            // delete is confirmed, so a declined delete leaves them.
            var methodResult = CurrentEntityAgent.GetHeavyweightEntitiesAsTree(entity.ID, new List<int>(), 2);
            // res is the base delete's outcome, and every cleanup step below runs only when it is
            // true.
            var res = base.DeleteEntity(entity);
            if (res && methodResult.Result == Error.OK && methodResult.ReturnValue != null)
            {
                // Only direct children of the loaded root are checked, and of those only video
                // clients that are VideoSourceEntity instances.
                foreach (var child in methodResult.ReturnValue.Children)
                {
                    if (CurrentEntityAgent.IsEqualOrSubtypeOf(EntityType.VideoClient, child.Type))
                    {
                        VideoSourceEntity tempCast = child as VideoSourceEntity;
                        if (tempCast != null)
                        {
                            // A child that links to a PTZ camera: that camera's back reference is
                            // cleared. A child with ExternalPtzId 42 loads entity 42 and sets its
                            // ExternalPTZBackReference to 0.
                            if (tempCast.ExternalPtzId != 0)
                            {
                                var ptzResult = CurrentEntityAgent.GetHeavyweightEntityByID<VideoSourceEntity>(tempCast.ExternalPtzId);
                                if (ptzResult.Result == Error.OK && ptzResult.ReturnValue != null)
                                {
                                    var ptzCamera = ptzResult.ReturnValue;
                                    ptzCamera.ExternalPTZBackReference = 0;
                                    CurrentEntityAgent.SetEntity(ptzCamera);
                                }
                            }

                            // A child that is itself the PTZ of another camera: that master camera
                            // loses both its PTZ link and its back reference.
                            if (tempCast.ExternalPTZBackReference != 0)
                            {
                                var masterCameraResult = CurrentEntityAgent.GetHeavyweightEntityByID<VideoSourceEntity>(tempCast.ExternalPTZBackReference);
                                if (masterCameraResult.Result == Error.OK && masterCameraResult.ReturnValue != null)
                                {
                                    var masterCamera = masterCameraResult.ReturnValue;
                                    masterCamera.ExternalPTZBackReference = 0;
                                    masterCamera.ExternalPtzId = 0;
                                    CurrentEntityAgent.SetEntity(masterCamera);
                                }
                            }
                        }
                    }
                }
            }

            // The audit event is built only after a confirmed delete, with the deleting user's
            // name, Active Directory name and local IP address next to the deleted entity's ID and
            // name.
            if (res)
            {
                var installation = InstallationManager.GetInstance().GetInstallation(CurrentInstallationID);
                var videoSourceDeleted = new VideoSourceDeleted();
                videoSourceDeleted.InstallationID = CurrentEntityAgent.InstallationID;
                videoSourceDeleted.EventID = CurrentEntityAgent.NextId;
                videoSourceDeleted.Time = DateTime.Now;
                videoSourceDeleted.CauseID = installation.AuthAgent.CurrentUserID;
                videoSourceDeleted.SolneDorUser = installation.AuthAgent.GetUser(installation.AuthAgent.CurrentUserID).Name;
                videoSourceDeleted.SourceID = entity.ID;
                videoSourceDeleted.VideoSourceName = entity.Name;
                videoSourceDeleted.IpAddress = EnvironmentUtils.GetIPAddress();
                videoSourceDeleted.ActiveDirectoryUser = installation.AuthAgent.CurrentUserActiveDirectoryName;
                installation.Announce(videoSourceDeleted);

                DelegateUtils.ResetWaitCursor();
            }

            return res;
        }

        protected override IEnumerable<LightweightEntity> FindRootModels()
        {
            // The branch entity is the only root.
            yield return FindBranch();
        }

        public override void CreateNewEntity()
        {
            // No dialog is shown here; the hardware view opened for the camera category in the
            // current branch does the creating.
            ApplicationViewModel.ViewModel.ShowNewHardwareView(CurrentBranchID, HardwareCategory.Camera);
        }

        public override void CopyEntity(LightweightEntity entity, bool openConfigPage)
        {
            string copyPrefix = GetCopyEntityPrefix();
            string newName = entity.Name + " " + copyPrefix;

            MethodResult<VideoServerEntity> result;

            // The copy always works on a video server: a server is copied itself, any other entity
            // through its physical parent, so copying a camera under server 7 loads server 7.
            if (entity.IsEqualOrSubtypeOf(EntityType.VideoServer))
            {
                result = CurrentEntityAgent.GetHeavyweightEntityByID<VideoServerEntity>(entity.ID);
            }
            else
            {
                result = CurrentEntityAgent.GetHeavyweightEntityByID<VideoServerEntity>(entity.PhysicalParentID);
            }

            // If the server cannot be loaded the copy ends without a message.
            if (result.Result == Error.OK)
            {
                // VRAbsPlus servers are refused with a warning before anything is changed.
                if (result.ReturnValue.Type.Equals(EntityType.VideoRAbsPlus))
                {
                    //archive vrabs+ cannot be treated like always active archives
                    var title = string.Format(Resource1.WarningCopyEntityNotSupportedMessage, entity.Name);
                    var message = string.Format(Resource1.WarningCopyEntityNotSupportedDescription, Resource1.WarningCopyEntityNotSupportedTypeArchive);
                    VmsDialogs.ShowWarning(title, message);
                    return;
                }

                // The name is set only on the loaded object and nothing is saved here; the wizard
                // receives both the object and the name, such as "Server 1" followed by the copy
                // prefix.
                result.ReturnValue.Name = newName;

                ApplicationViewModel.ViewModel.ShowCopyHardwareWizardView(result.ReturnValue, newName);
            }
        }

        protected override VmsDialogResult ShowDeleteWarning(LightweightEntity entity)
        {
            // The extra question covers only a video client whose physical parent is a video
            // server with more than one video client child: with two such clients it is asked,
            // with one the base warning is used.
            if (CurrentEntityAgent.IsEqualOrSubtypeOf(EntityType.VideoClient, entity.Type))
            {
                //archive "extra" warning
                var uvsVideoServer = entity.GetPhysicalParent();
                if (uvsVideoServer != null)
                {
                    if (CurrentEntityAgent.IsEqualOrSubtypeOf(EntityType.VideoServer, uvsVideoServer.Type)
                    && uvsVideoServer.GetPhysicalChildren().FindAll(x => CurrentEntityAgent.IsEqualOrSubtypeOf(EntityType.VideoClient, x.Type)).Count > 1)
                    {
                        // With AskDelete off, the delete proceeds as Yes without any dialog.
                        if (SolneDor.Base.Configuration.ConfigurationManager.Conf.AskDelete)
                        {
                            var msg = string.Format(Resource1.WarningDeleteEntityAndParentMsg, entity.LocalizedName);

                            var neverShowAgainText = Resource1.Common_NeverShowAgain;
                            // The dialog shows its checkbox unchecked and only hands back its state;
                            // a checked box then turns the prompt off.
                            var checkBoxChecked = SolneDor.Base.Configuration.ConfigurationManager.Conf.AskDelete;

                            var res = VmsDialogs.ShowQuestion(msg, "", false, neverShowAgainText, ref checkBoxChecked);
                            SolneDor.Base.Configuration.ConfigurationManager.Conf.AskDelete = !checkBoxChecked;
                            return res;
                        }
                        else
                        {
                            return VmsDialogResult.Yes;
                        }
                    }
                }
            }

            // Everything else, including a video client that is alone on its server or has no
            // physical parent, falls back to the base warning.
            return base.ShowDeleteWarning(entity);
        }
    }
}
