/*
 * Answers export permission checks by finding the camera entity whose ID, formatted as text,
 * equals the video source's Identifier, then asking that entity whether the current user holds the
 * mapped right.
 */
using Lanratra.Export.Advanced.UI.Controller;
using SolneDor.Base;
using SolneDor.BusinessLogic;
using VMS.Contract.Controller;

namespace SolneDor.Controls.ViewModels.Export
{
    public class ExportAccessController : IExportAccessController
    {
        private readonly IEntityAgent _entityAgent;

        public ExportAccessController(IEntityAgent entityAgent)
        {
            _entityAgent = entityAgent;
        }


        public bool HasAccess(IVideoSourceProperties videoSource, AccessRights right)
        {
            // The list is fetched on every call; ID 42, for example, matches Identifier "42".
            var lightweightEntity = _entityAgent.GetLightweightEntitiesByType(EntityType.IPNinjaCameraEntity)
                .Find(x => $"{x.ID}" == videoSource.Identifier);
            // A source with no matching entity is denied rather than raising an error.
            return lightweightEntity != null && lightweightEntity.CurrentUserHasRight(ConvertAccessRight(right));
        }

        private static RightType ConvertAccessRight(AccessRights right)
        {
            // Only View and CreateHighQualityVideo are mapped; any other value throws
            // ArgumentOutOfRangeException.
            switch (right)
            {
                case AccessRights.View: return RightType.CamInternalRightView;
                case AccessRights.CreateHighQualityVideo: return RightType.CamInternalRightExportDuringAlarm;
                default: throw new System.ArgumentOutOfRangeException(nameof(right), right, null);
            }
        }
    }
}
