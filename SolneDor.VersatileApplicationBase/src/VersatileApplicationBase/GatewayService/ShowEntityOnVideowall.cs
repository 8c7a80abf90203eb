using System;
using SolneDor.Base;
using SolneDor.BusinessLogic;
using SolneDor.BusinessLogic.VideoWall;
using SolneDor.GatewayService;

namespace SolneDor.VersatileApplicationBase.GatewayService
{
    /// <summary>
    /// A camera, map, web page, layer or patrol that a session's Show* request puts on a videowall display: on the
    /// display's layer, into a tile counted over all its tiles, or into a tile of the client's own display.
    /// </summary>
    internal class ShowEntityOnVideowall : IShowEntityOnVideowall
    {
        private readonly string _borderColor;
        private readonly bool _localTile;

        public ShowEntityOnVideowall(SessionContext context, EntityType entityType, long entityID, int entityNumber, int clientDisplayNumber,
            long clientDisplayID, int tileNumber = -1, string borderColor = "", bool localTile = false)
        {
            Context = context;
            EntityType = entityType;
            EntityID = entityID;
            EntityNumber = entityNumber;
            ClientDisplayNumber = clientDisplayNumber;
            ClientDisplayID = clientDisplayID;
            TileNumber = tileNumber;
            _borderColor = borderColor;
            _localTile = localTile;
        }

        public SessionContext Context { get; }

        public EntityType EntityType { get; }

        public long EntityID { get; private set; }

        public int EntityNumber { get; }

        public int TileNumber { get; }

        public int ClientDisplayNumber { get; }

        public long ClientDisplayID { get; }

        public ErrorCode GetEntityIDForEntityNumber(Guid installationID)
        {
            long entityID;
            ErrorCode result;
            switch (EntityType)
            {
                case EntityType.GridLayer: result = EntityNumberHelper.GetEntityIDForLayerNumber(installationID, EntityNumber, out entityID); break;
                case EntityType.MapEntity: result = EntityNumberHelper.GetEntityIDForMapNumber(installationID, EntityNumber, out entityID); break;
                case EntityType.WebPage: result = EntityNumberHelper.GetEntityIDForWebpageNumber(installationID, EntityNumber, out entityID); break;
                case EntityType.Patrol: result = EntityNumberHelper.GetEntityIDForPatrolNumber(installationID, EntityNumber, out entityID); break;
                default: result = EntityNumberHelper.GetEntityIDForCameraNumber(installationID, EntityNumber, out entityID); break;
            }
            EntityID = entityID;
            return result;
        }

        public ErrorCode SendEntityToVideowall(IVideoWallInterface videoWallInterface, Guid installationID)
        {
            if (_localTile)
            {
                return videoWallInterface.SendEntityToVideowallLocalTile(installationID, EntityID, TileNumber, _borderColor);
            }
            return TileNumber == -1
                ? videoWallInterface.SendEntityToVideowall(installationID, EntityID)
                : videoWallInterface.SendEntityToVideowall(installationID, EntityID, TileNumber, _borderColor);
        }

        /// <summary>Cameras and patrols need the camera read right, layers the layout view right, maps the list right and web pages the read right (as their info requests).</summary>
        public bool HasUserRights(IGatewayServiceLogicInternal gatewayServiceLogic)
        {
            switch (EntityType)
            {
                case EntityType.GridLayer: return gatewayServiceLogic.CheckUserRights(Context, EntityID, RightType.LAYOUT_ACCESS_VIEW);
                case EntityType.MapEntity: return gatewayServiceLogic.CheckUserRights(Context, EntityID, RightType.List);
                case EntityType.WebPage: return gatewayServiceLogic.CheckUserRights(Context, EntityID, RightType.Read);
                default: return gatewayServiceLogic.CheckUserRights(Context, EntityID, RightType.HM_right_read_camera);
            }
        }
    }
}
