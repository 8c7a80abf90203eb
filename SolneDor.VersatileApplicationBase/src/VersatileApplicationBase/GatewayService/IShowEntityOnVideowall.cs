using System;
using SolneDor.Base;
using SolneDor.BusinessLogic.VideoWall;
using SolneDor.GatewayService;

namespace SolneDor.VersatileApplicationBase.GatewayService
{
    /// <summary>
    /// An entity (camera, map, web page, layer or patrol) a session shows on a videowall display: found by its entity
    /// ID, or else by its number; the display by the client's display number, else by its module ID, else by the
    /// tile number.
    /// </summary>
    internal interface IShowEntityOnVideowall
    {
        SessionContext Context { get; }

        EntityType EntityType { get; }

        /// <summary>-1 when the entity is given by its number.</summary>
        long EntityID { get; }

        int EntityNumber { get; }

        int TileNumber { get; }

        /// <summary>The client's display (window) number, -1 when none is given.</summary>
        int ClientDisplayNumber { get; }

        /// <summary>The display's screen module ID, -1 when none is given.</summary>
        long ClientDisplayID { get; }

        /// <summary>Sets EntityID from the entity's number.</summary>
        ErrorCode GetEntityIDForEntityNumber(Guid installationID);

        ErrorCode SendEntityToVideowall(IVideoWallInterface videoWallInterface, Guid installationID);

        bool HasUserRights(IGatewayServiceLogicInternal gatewayServiceLogic);
    }
}
