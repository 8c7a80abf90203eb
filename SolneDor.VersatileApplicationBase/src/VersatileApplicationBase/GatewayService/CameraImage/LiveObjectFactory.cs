/*
 * Builds a LiveObject for a video source entity of the first installation. It loads the entity,
 * opens a camera in SerieJpg stream mode with the context's token, and subscribes to the camera's
 * frames and events. Create returns null when the entity cannot be loaded or the camera fails to
 * initialise, disposing the camera in the second case. Creation blocks the calling thread while it
 * waits for a connection and a first image.
 */
using System.Linq;
using System.Threading;
using SolneDor.Base;
using SolneDor.BusinessLogic;
using SolneDor.BusinessLogic.HeavyweightEntities;
using SolneDor.Media;
using SolneDor.Media.GridObjects;
using SolneDor.GatewayService;

namespace SolneDor.VersatileApplicationBase.GatewayService.CameraImage {
  internal class LiveObjectFactory {
    private readonly IInstallationRepository _installationRepository;
    private readonly ILogger _log = LoggerFactory.GetLogger(typeof(LiveObjectFactory));

    private IEntityRepository EntityRepository =>
      _installationRepository
        .GetInstallationFacade(_installationRepository.GetInstallationIDs().First())
        .EntityAgent;

    internal LiveObjectFactory(IInstallationRepository installationRepository) {
      _installationRepository = installationRepository;
    }

    internal LiveObject Create(SessionContext context, long entityId) {
      var methodResult = EntityRepository.GetHeavyweightEntityByID<VideoSourceEntity>(entityId);
      if (methodResult.Result == Error.OK)
      {
        ICameraGridObject cam =
          new CameraGridObjectImpl(methodResult.ReturnValue, StreamMode.SerieJpg, context.Token);
        if (cam.Init() == Error.OK)
          return CreateLiveObject(entityId.ToString(), cam);

        try {
          cam.Dispose();
        }
        catch (System.Exception ex) {
          _log.Error(nameof(Create), "Exception occured:", ex.Message);
        }
      }

      return null;
    }

    private LiveObject CreateLiveObject(string id, ICameraGridObject cam) {
      var methodName = nameof(CreateLiveObject);
      var jo = new LiveObject(id, cam);
     
      jo.Cam.RequestLiveFrames(jo.SingleFrameReadyCallback, MediaFrameTargetFormat.ByteArrayTargetFormat);
      jo.Cam.MediaAgent.ErrorEvent += jo.Camera_OnError;
      jo.Cam.MediaAgent.ServiceEvent += jo.Camera_OnService;
      jo.Timer.AutoReset = false;
      jo.Timer.ID = id;
      var waitTime = 0;
      // Polls every 250 ms and gives up once more than 5000 ms have passed, that is after 21 polls
      // (5.25 s). The object is returned whether or not it connected.
      while (!jo.Cam.MediaAgent.Connected) {
        Thread.Sleep(250);
        waitTime += 250;
        if (waitTime > 5000) break;
      }

      try {
        waitTime = 0;
        if (!jo.NewImage) {
          while (!jo.NewImage) {
            Thread.Sleep(500);
            waitTime += 500;
            // The loop sleeps to 500, 1000 and 1500 ms, and only at 1500 does this check pass. So
            // after 1.5 s without an image, Err becomes GetLiveImageFailed, which makes
            // LiveImageHandler serve the placeholder.
            if (waitTime > 1000) {
              jo.Err = new Error(ErrorCode.GetLiveImageFailed);
              break;
            }
          }
        }
      }
      catch (System.Exception ex) {
        _log.Error(methodName, "Exception occured:", ex.Message);
      }

      return jo;
    }
  }
}
