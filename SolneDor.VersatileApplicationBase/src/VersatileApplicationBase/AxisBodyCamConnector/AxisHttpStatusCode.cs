using SolneDor.Base;

namespace SolneDor.VersatileApplicationBase.AxisBodyCamConnector
{
    /// <summary>The HTTP status codes the connector answers the camera with.</summary>
    public enum AxisHttpStatusCode
    {
        OK = 200,
        CREATED = 201,
        ACCEPTED = 202,
        NO_CONTENT = 204,
        BAD_REQUEST = 400,
        UNAUTHORIZED = 401,
        FORBIDDEN = 403,
        INTERNAL_SERVER_ERROR = 500,
        INSUFFICIENT_STORAGE = 507
    }

    /// <summary>Tells the system's users about a fault of the connector (as an event of the module).</summary>
    public interface INotificationHandler
    {
        void SendNotification(string message, EventType eventType, ErrorCode errorCode);
    }
}
