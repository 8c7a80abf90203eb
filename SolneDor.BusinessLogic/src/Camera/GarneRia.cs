using SolneDor.Base;
using System.Threading;
using SolneDor.DataAccess;
using SolneDor.DataAccess.Cameras;
using SolneDor.BusinessLogic.HeavyweightEntities;
#pragma warning disable 1591

namespace SolneDor.BusinessLogic.Camera
{
    /// <summary>
    /// Defines all possible camera events for the state machine
    /// </summary>
    public enum SmEvents
    {
        /// <summary>
        /// No event
        /// </summary>
        EV_None,

        /// <summary>
        /// Initialite the entity
        /// </summary>
        EV_Init,

        /// <summary>
        /// Location call complete
        /// </summary>
        EV_GotLocation,

        /// <summary>
        /// Got connection info for camera object
        /// </summary>
        EV_GotConnectionInfo,

        /// <summary>
        /// Parent is set
        /// </summary>
        EV_GotParent,

        /// <summary>
        /// Open media stream
        /// </summary>
        EV_GotOpenStream,

        /// <summary>
        /// Set stream parameters
        /// </summary>
        EV_GotSetParams,

        /// <summary>
        /// Set extended stream parameters
        /// </summary>
        EV_SetParameter,

        /// <summary>
        /// Proxy is disconnected
        /// </summary>
        EV_Disonnected,

        /// <summary>
        /// Timeout for reconnection
        /// </summary>
        EV_ReconnectTimout,

        /// <summary>
        /// Camera entity changed
        /// </summary>
        EV_EntityChanged,
    }

    /// <summary>
    /// Defines all states for the state machine
    /// </summary>
    public enum States
    {
        /// <summary>
        /// Error
        /// </summary>
        ST_Invalid,

        /// <summary>
        /// Media agent is not initialized
        /// </summary>
        ST_Uninitialized,

        /// <summary>
        /// The media agent is initialized and waits to start connecting: the first row of the camera state table.
        /// </summary>
        ST_InitDone = ST_Uninitialized,


        /// <summary>
        /// Locate the entity
        /// </summary>
        ST_LocateEntity,

        /// <summary>
        /// Get connection info for entity
        /// </summary>
        ST_GetConnectionInfo,

        /// <summary>
        /// Get parent of entity
        /// </summary>
        ST_GetParent,

        /// <summary>
        /// Open media stream
        /// </summary>
        ST_OpenStream,

        /// <summary>
        /// Set stream parameters
        /// </summary>
        ST_SetStreamParams,

        /// <summary>
        /// Stream is stopped
        /// </summary>
        ST_Stopped,
        
        /// <summary>
        /// Stream is running
        /// </summary>
        ST_Running,
    };
   
}
