/*
 * Wraps a request to show a camera or a patrol on a numbered video-wall tile. Each request is
 * built from a session, a tile number, an entity number and an entity type. It then turns the
 * entity number into an installation-specific ID and keeps it in EntityID. The rights check and
 * the send both read that stored ID, so GetEntityIDForEntityNumber must run first; until then
 * EntityID holds the long default of 0.
 */
namespace SolneDor.VersatileApplicationBase.GatewayService
{
    using SolneDor.Base;
    using SolneDor.BusinessLogic;
    using SolneDor.BusinessLogic.VideoWall;
    using SolneDor.GatewayService;
    using System;

    internal class ShowCameraOnTile : IShowEntityOnTile
    {
        public SessionContext Context { get; }

        public int EntityNumber { get; }

        public int TileNumber { get; }

        public EntityType EntityType { get; }

        /// <summary>
        /// Only GetEntityIDForEntityNumber sets this.
        /// </summary>
        public long EntityID { get; private set; }

        public ShowCameraOnTile(SessionContext context, int tileNumber, int cameraNumber, EntityType entityType)
        {
            this.Context = context;
            this.TileNumber = tileNumber;
            this.EntityNumber = cameraNumber;
            this.EntityType = entityType;
        }

        public ErrorCode GetEntityIDForEntityNumber(Guid installationID)
        {
            var result = EntityNumberHelper.GetEntityIDForCameraNumber(installationID, EntityNumber, out var entityID);
            // EntityID takes the out value whatever code the lookup returns, so callers must check
            // the result before relying on it.
            EntityID = entityID;
            return result;
        }

        public ErrorCode SendEntityToVideowall(VideoWallInterface videoWallInterface, Guid installationID)
        {
            // Sends the resolved ID, not EntityNumber; the tile number passes through unchanged.
            return videoWallInterface.SendEntityToVideowall(installationID, EntityID, TileNumber);
        }

        public bool HasUserRights(IGatewayServiceLogicInternal gatewayServiceLogic)
        {
            // Checks only the camera read right, for this session against the resolved ID.
            return gatewayServiceLogic.CheckUserRights(Context, EntityID, new[] { RightType.HM_right_read_camera });
        }
    }

    internal class ShowPatrolOnTile : IShowEntityOnTile
    {
        public SessionContext Context { get; }

        public int EntityNumber { get; }

        public int TileNumber { get; }

        public EntityType EntityType { get; }

        public long EntityID { get; private set; }

        public ShowPatrolOnTile(SessionContext context, int tileNumber, int patrolNumber, EntityType entityType)
        {
            this.Context = context;
            this.TileNumber = tileNumber;
            this.EntityNumber = patrolNumber;
            this.EntityType = entityType;
        }

        public ErrorCode GetEntityIDForEntityNumber(Guid installationID)
        {
            // Same flow as the camera request, but the lookup goes through the patrol-number
            // mapping.
            var result = EntityNumberHelper.GetEntityIDForPatrolNumber(installationID, EntityNumber, out var entityID);
            EntityID = entityID;
            return result;
        }

        public ErrorCode SendEntityToVideowall(VideoWallInterface videoWallInterface, Guid installationID)
        {
            return videoWallInterface.SendEntityToVideowall(installationID, EntityID, TileNumber);
        }

        public bool HasUserRights(IGatewayServiceLogicInternal gatewayServiceLogic)
        {
            // Uses the same camera read right as the camera request, checked against the resolved
            // patrol ID.
            return gatewayServiceLogic.CheckUserRights(Context, EntityID, new[] { RightType.HM_right_read_camera });
        }
    }

    /// <summary>
    /// Lets camera and patrol requests be handled alike; the two classes above differ only in which
    /// helper resolves the number.
    /// </summary>
    internal interface IShowEntityOnTile
    {
        SessionContext Context { get; }
        int EntityNumber { get; }
        int TileNumber { get; }
        EntityType EntityType { get; }
        long EntityID { get; }

        ErrorCode GetEntityIDForEntityNumber(Guid installationID);
        ErrorCode SendEntityToVideowall(VideoWallInterface videoWallInterface, Guid installationID);
        bool HasUserRights(IGatewayServiceLogicInternal gatewayServiceLogic);
    }
}
