/*
 * Decides whether an incoming LPR trigger should be handled for the current user. The trigger is
 * rejected if it is null or has an empty installation id, if no group grants live or archive
 * rights, or if its source entity cannot be found. Otherwise the video overlay right on the
 * resolved camera decides.
 */
using System;
using System.Linq;
using SolneDor.Base;
using SolneDor.BusinessLogic;
using SolneDor.BusinessLogic.HeavyweightEvents;

namespace SolneDor.Controls.ViewModels.LPR
{
    internal class LprCheck
    {
        internal bool ShouldHandle(IEntityAgent entAgent, ICameraFinder cameraFinder, TriggerLpr lprTriggerArgs)
        {
            if (lprTriggerArgs == null || lprTriggerArgs.InstallationID.Equals(Guid.Empty))
            {
                return false;
            }

            // When there are no groups at all, Any returns false and the trigger is rejected.
            // HasAnyLprRights in LprHelper handles zero groups the other way and returns true.
            if (!entAgent.GetLightweightEntitiesByType(EntityType.ET_GROUP).Any(entity => entity.CurrentUserHasRight(RightType.RT_SHOW_LIVE) || entity.CurrentUserHasRight(RightType.RT_SHOW_ARCHIVE)))
            {
                return false;
            }

            var lane = entAgent.GetLightweightEntity(lprTriggerArgs.SourceID);
            if (lane == null)
            {
                return false;
            }

            // if we don't have a camera, we are root or on top and thus are allowed to see the result:
            var cam = cameraFinder.GetCameraForLane(lane.LogicalParentID);
            // The camera is looked up through the logical parent of the source entity, not the
            // source itself. A null camera lets the trigger through.
            return cam == null || cam.CurrentUserHasRight(RightType.RT_SHOW_VIDEO_OVERLAY);
        }
    }
}
