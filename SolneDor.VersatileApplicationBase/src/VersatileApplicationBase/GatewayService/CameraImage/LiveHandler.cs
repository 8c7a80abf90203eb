/*
 * Serves live camera requests: still images, pan/tilt/zoom and day/night/iris/focus commands, and
 * JPEG streams through a transcoding channel. Images and camera commands share one LiveObject per
 * camera, which is taken from the shared LiveObjectRepository or created by LiveObjectFactory.
 * Each new LiveObject gets a 30 s one-shot timer that disposes and removes it. Streams are
 * LiveJPEGObjects kept in a private repository, each with its own connection thread and a 10 s
 * one-shot timer that removes it. CleanImageHandler empties both stores.
 */
using System;
using System.Timers;
using SolneDor.Base;
using SolneDor.BusinessLogic;
using SolneDor.BusinessLogic.HeavyweightEntities;
using SolneDor.Media.GridObjects;
using SolneDor.GatewayService;
using Error = SolneDor.Base.Error;
using Timer = System.Timers.Timer;

namespace SolneDor.VersatileApplicationBase.GatewayService.CameraImage {
  internal class LiveHandler {
    private readonly ILogger _log = LoggerFactory.GetLogger(typeof(LiveHandler));

    private readonly TimeSpan _liveJpegObjectRemoveTimerInterval = TimeSpan.FromSeconds(10);

    private readonly JpegObjectRepository<LiveJPEGObject> _liveJpegObjectRepository =
      new JpegObjectRepository<LiveJPEGObject>();

    private readonly TimeSpan _liveObjectRemoveTimerInterval = TimeSpan.FromSeconds(30);
    private readonly LiveObjectRepository _liveObjectRepository;
    /// <summary>
    /// Serializes this class's lookups, creations and removals in the live object repository, so
    /// two concurrent requests for the same camera here cannot both create an object.
    /// </summary>
    private readonly object _liveObjectRepositoryLock;
    private readonly PtzHandler _ptzHandler;
    private readonly LiveObjectFactory _liveObjectFactory;
    private readonly LiveImageHandler _liveImageHandler = new LiveImageHandler();

    internal LiveHandler(LiveObjectRepository liveObjectRepository) {
      _liveObjectRepositoryLock = new object();
      _liveObjectRepository = liveObjectRepository;
      _ptzHandler = new PtzHandler(_liveObjectRepository);

      _liveObjectFactory = new LiveObjectFactory(InstallationManager.GetInstance());
    }

    public Error SendDewarpingCommands(string sessionID, long cameraID, float panSpeed, float tiltSpeed,
      float zoomSpeed) {
      var err = Error.Unknown;
      // The commands go to the first stream that matches both session and camera; Error.Unknown
      // means none matched.
      foreach (var cameraObject in _liveJpegObjectRepository.GetAll()) {
        if (cameraObject.SessionID.Equals(sessionID) && cameraObject.ID == cameraID) {
          cameraObject.SendDewarpingCommands(panSpeed, tiltSpeed, zoomSpeed);
          err = Error.OK;
          break;
        }
      }

      return err;
    }

    private void LiveJpegObjectRemover(object sender, ElapsedEventArgs e) {
      var timerWithID = sender as TimerWithID;
      if (timerWithID != null) {
        // The timer's ID is the stream's UniqueID, assigned in StartStreaming.
        _liveJpegObjectRepository.Remove(timerWithID.ID);
      }
    }

    public void RemoveLiveJpegObjectsOfSession(string sessionID) {
      _liveJpegObjectRepository.RemoveSession(sessionID);
    }

    public LiveJPEGObject StartStreaming(long transcodingChannelID, long entityID, string sessionID) {
      LiveJPEGObject returnVal = null;
      // A GUID in lower case without dashes, 32 hex characters, serves as the repository key, the
      // timer ID and part of the thread name.
      var uniqueID = Guid.NewGuid().ToString().ToLowerInvariant().Replace("-", string.Empty);
      var jpo = new LiveJPEGObject {EntityIdOfChannel = transcodingChannelID, ID = entityID, SessionID = sessionID};
      // For a channel ID of zero or less nothing is created and null is returned.
      if (transcodingChannelID > 0) {
        var methodResult =
          InstallationManager.GetInstance().GetInstallation(InstallationManager.GetInstance().GetInstallationIDs()[0])
            .EntityAgent.GetHeavyweightEntityByID<TransCodingGatewayChannelSolneDorEntity>(transcodingChannelID);
        // The channel entity is used only if it loaded with OK and its type is the transcoding
        // gateway channel type or a subtype; in that case the stream also subscribes to
        // heavyweight events from the installation manager.
        if (methodResult != null && methodResult.Result == Error.OK && InstallationManager.GetInstance()
              .GetInstallation(InstallationManager.GetInstance().GetInstallationIDs()[0])
              .IsEqualOrSubtypeOf(EntityType.ChannelTranscodingGatewaySolneDor, methodResult.ReturnValue.Type)) {
          jpo.ChannelEntity = methodResult.ReturnValue;

          if (jpo.ChannelEntity != null) {
            InstallationManager.GetInstance().HeavyweightEventReceived += jpo.RTSPHandler_HeavyweightEventReceived;
          }
        }

        jpo.Socket = new System.Net.Sockets.Socket(System.Net.Sockets.AddressFamily.InterNetwork,
          System.Net.Sockets.SocketType.Stream, System.Net.Sockets.ProtocolType.Tcp) {Blocking = true};
        jpo.Socket.SetSocketOption(System.Net.Sockets.SocketOptionLevel.Socket,
          System.Net.Sockets.SocketOptionName.Linger, new System.Net.Sockets.LingerOption(false, 0));
        jpo.Socket.NoDelay = true;
        jpo.Socket.DontFragment = true;

        if (methodResult != null) {
          jpo.ChannelEntity = methodResult.ReturnValue;
        }

        jpo.ConnectionThread = new System.Threading.Thread(jpo.Run) {
          Name = "Connection thread for image with unique ID " + uniqueID
        };
        if (jpo.ConnectionThread != null) {
          jpo.ConnectionThread.IsBackground = true;
          jpo.ConnectionThread.Start();
        }

        jpo.UniqueID = uniqueID;
        _liveJpegObjectRepository.Add(jpo);
        // This is a one-shot timer: after 10 s, LiveJpegObjectRemover stops the stream and removes
        // it from the repository.
        jpo.Timer.Elapsed += LiveJpegObjectRemover;
        jpo.Timer.AutoReset = false;
        jpo.Timer.Interval = _liveJpegObjectRemoveTimerInterval.TotalMilliseconds;
        jpo.Timer.Start();
        jpo.Timer.ID = uniqueID;
        returnVal = jpo;
      }

      return returnVal;
    }

    public Error SetPanTiltZoom(SessionContext context, long id, float panSpeed, float tiltSpeed, float zoomSpeed, Profile userProfile) {
      try {
        var live = GetLiveObject(context, id);
        return _ptzHandler.SetPanTiltZoom(live, id, panSpeed, tiltSpeed, zoomSpeed, userProfile);
      }
      catch (Exception ex) {
        _log.Error(nameof(SetPanTiltZoom), "Exception occurred: " + ex.Message);
      }

      return Error.Unknown;
    }

    public Error SetDayNightIrisFocus(SessionContext context, long id, DNIFMode mode, DNIFCommand command, Profile userProfile) {
      try {
        var live = GetLiveObject(context, id);
        return _ptzHandler.SetDayNightIrisFocus(live, id, mode, command, userProfile);
      }
      catch (Exception ex) {
        _log.Error(nameof(SetDayNightIrisFocus), "Exception occurred: " + ex.Message);
      }

      return Error.Unknown;
    }

    public MediaFrame GetLiveImage(SessionContext context, long id, int imageWidth, bool timestampBelow) {
      try {
        // If the factory returned null, reading it in the image handler throws, and the catch
        // below turns that into a GetLiveImageFailed frame.
        var live = GetLiveObject(context, id);
        return _liveImageHandler.GetLiveImage(live, imageWidth, timestampBelow);
      }
      catch (Exception ex) {
        _log.Error(nameof(GetLiveImage), "Exception occurred: " + ex.Message);
      }

      return new MediaFrame(new Error(ErrorCode.GetLiveImageFailed));
    }

    /// <summary>
    /// Returns the cached live object for the camera, or creates and registers one; it returns null
    /// when creation fails. Creation can block for several seconds while the factory waits for a
    /// connection and a first image.
    /// </summary>
    private LiveObject GetLiveObject(SessionContext context, long id) {
      LiveObject liveObject;
      lock (_liveObjectRepositoryLock) {
        if (!_liveObjectRepository.TryGet(id.ToString(), out liveObject)) {
          liveObject = _liveObjectFactory.Create(context, id);
          if (liveObject != null) {
            // The nested lock on the same object does not deadlock, because C# monitors are
            // re-entrant for the thread that holds them.
            AddLiveObject(liveObject);
          }
        }
      }

      return liveObject;
    }

    private void AddLiveObject(LiveObject liveObject) {
      lock (_liveObjectRepositoryLock) {
        _liveObjectRepository.Add(liveObject);
      }

      // The factory set AutoReset to false, so this 30 s timer fires once.
      // OnLiveObjectRemoveTimeElapsed then disposes and removes the object, and the next request
      // builds a new one.
      liveObject.Timer.Elapsed += OnLiveObjectRemoveTimeElapsed;
      liveObject.Timer.Interval = _liveObjectRemoveTimerInterval.TotalMilliseconds;
      liveObject.Timer.Start();
    }

    private void OnLiveObjectRemoveTimeElapsed(object sender, ElapsedEventArgs e) {
      var timerWithID = sender as TimerWithID;
      if (timerWithID != null) {
        lock (_liveObjectRepositoryLock) {
          // The timer ID equals the live object's key, the camera entity ID as a string, set by
          // the factory.
          _liveObjectRepository.Remove(timerWithID.ID);
        }
      }
    }

    /// <summary>
    /// Disposes every live object and stops every stream; the live object store is cleared under
    /// the lock.
    /// </summary>
    public void CleanImageHandler() {
      lock (_liveObjectRepositoryLock) {
        _liveObjectRepository.RemoveAll();
      }

      _liveJpegObjectRepository.RemoveAll();
    }
    
    /// <summary>
    /// Same as the four-argument overload, with no caption below the image.
    /// </summary>
    public MediaFrame GetLiveImage(SessionContext context, long id, int imageWidth) => GetLiveImage(context, id, imageWidth, false);
  }
}
