/*
 * Releases a live object's camera: it detaches the error and service handlers, stops and disposes
 * the camera, then drops the reference and disposes both timers.
 */
using SolneDor.Base;
using SolneDor.GatewayService;

namespace SolneDor.VersatileApplicationBase.GatewayService.CameraImage {
  internal class LiveObjectDisposer : IDisposer<LiveObject> {
    private readonly ILogger _log = LoggerFactory.GetLogger(typeof(LiveObjectDisposer));

    public void Dispose(LiveObject liveObject) {
      if (liveObject.Cam != null) {
        try {
          liveObject.Cam.MediaAgent.ErrorEvent -= liveObject.Camera_OnError;
          liveObject.Cam.MediaAgent.ServiceEvent -= liveObject.Camera_OnService;
        }
        catch (System.Exception ex) {
          _log.Error(nameof(Dispose), "Exception occured:", ex.Message);
        }

        // Separate try blocks let the camera still be stopped and disposed when unsubscribing
        // fails.
        try {
          liveObject.Cam.Stop();
          liveObject.Cam.Dispose();
        }
        catch (System.Exception e) {
          _log.Error(nameof(Dispose), "Error Disposing live cam object " + e.Message);
        }
      }

      // The timers are disposed even when there was no camera.
      liveObject.Cam = null;
      liveObject.Timer.Dispose();
      liveObject.PTZTimer.Dispose();
    }
  }
}
