#pragma warning disable 1591

namespace SolneDor.BusinessLogic.Camera
{
    /// <summary>
    /// The events of the camera state machine under the names CameraEngine raises them by; each is the column of the
    /// state table that SmEvents numbers (1-based, 0 for none). A failed connect is handled as a network error.
    /// </summary>
    public enum Events
    {
        EV_None = SmEvents.EV_None,
        EV_StartConnecting = SmEvents.EV_Init,
        EV_GotEntity = SmEvents.EV_GotLocation,
        EV_GotConnectionInfo = SmEvents.EV_GotConnectionInfo,
        EV_GotParentEntity = SmEvents.EV_GotParent,
        EV_OpenConnection = SmEvents.EV_GotOpenStream,
        EV_SendLogin = SmEvents.EV_GotSetParams,
        EV_Processed = SmEvents.EV_SetParameter,
        EV_NetworkError = SmEvents.EV_Disonnected,
        EV_OpenConnectionFailed = SmEvents.EV_Disonnected,
        EV_Reconnect = SmEvents.EV_ReconnectTimout,
        EV_EntityChanged = SmEvents.EV_EntityChanged,
    }
}
