using SolneDor.GatewayService;

namespace SolneDor.VersatileApplicationBase.GatewayService.CameraImage
{
    /// <summary>
    /// A streaming JPEG object of a session, kept by its unique ID until it is shut down.
    /// </summary>
    public interface IJpegObject
    {
        string UniqueID { get; set; }

        string SessionID { get; set; }

        bool Shutdown { get; set; }

        TimerWithID Timer { get; }
    }
}
