/*
 * Releases an archive object when its repository removes it. The camera's error and service
 * handlers are detached first, and any failure there is only logged. The camera is then stopped,
 * disposed and cleared, and the removal timer is disposed.
 */
using SolneDor.Base;
using SolneDor.GatewayService;

namespace SolneDor.VersatileApplicationBase.GatewayService.CameraImage
{
    internal class ArchiveObjectDisposer : IDisposer<ArchiveObject>
    {
        private readonly ILogger _log = LoggerFactory.GetLogger(typeof (ArchiveObjectDisposer));
        public void Dispose(ArchiveObject archive)
        {
            try
            {
                archive.Cam.MediaAgent.ErrorEvent -= archive.Camera_OnError;
                archive.Cam.MediaAgent.ServiceEvent -= archive.Camera_OnService;
            }
            catch (System.Exception e)
            {
                _log.Error("Dispose","Exception occured:", e.Message);
            }
            archive.Cam.Stop();
            archive.Cam.Dispose();
            archive.Cam = null;
            archive.Timer.Dispose();
        }
    }
}
