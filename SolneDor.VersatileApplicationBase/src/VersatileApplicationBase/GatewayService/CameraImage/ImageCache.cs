/*
 * Keeps a map from video source ID to that source's latest good live frame, refreshed in the
 * background, so callers read images through TryGet without waiting on a camera. Start launches
 * one worker thread, and only when a webroot folder exists in the installation directory. The
 * worker walks every ID from the entity repository, fetches each frame through LiveImageHandler
 * and stores the ones that succeed. A live object already held in the shared LiveObjectRepository
 * is reused; otherwise a temporary one is built and disposed right after the fetch. Dispose sets a
 * stop flag and aborts the worker.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using SolneDor.BusinessLogic;
using SolneDor.BusinessLogic.JwtToken;
using SolneDor.Base;
using SolneDor.BusinessLogic.HeavyweightEntities;
using SolneDor.GatewayService;

namespace SolneDor.VersatileApplicationBase.GatewayService.CameraImage {
  internal class ImageCache : IDisposable {
    private readonly ILogger _log = LoggerFactory.GetLogger(typeof(LiveHandler));
    private readonly Func<IToken> _getToken;
    private readonly ILightweightEntityRepository _entityRepository;
    private readonly LiveObjectRepository _liveObjectRepository;
    private readonly LiveObjectFactory _factory;
    private readonly IDisposer<LiveObject> _disposer;
    private readonly LiveImageHandler _liveImageHandler = new LiveImageHandler();
    /// <summary>
    /// Written by the worker thread and read by TryGet on callers' threads, both under a lock on it.
    /// </summary>
    private readonly Dictionary<long, MediaFrame> _cache = new Dictionary<long, MediaFrame>();
    /// <summary>
    /// There is a 5 s pause after each source and a 30 s pause after each full pass. With 10
    /// sources one cycle takes about 10 × 5 + 30 = 80 s plus fetch time, which is also roughly how
    /// old a cached frame can get.
    /// </summary>
    private readonly TimeSpan _intervalBetweenVideoSources = TimeSpan.FromSeconds(5);
    private readonly TimeSpan _intervalBetweenRuns = TimeSpan.FromSeconds(30);
    private bool _isDisposed;
    private Thread _worker;
    /// <summary>
    /// One context is reused for every fetch on the worker thread, and its Token is replaced before
    /// each fetch.
    /// </summary>
    private readonly SessionContext _serviceContext;

    public ImageCache(Func<IToken> getToken, ILightweightEntityRepository entityRepository, LiveObjectRepository liveObjectRepository, LiveObjectFactory factory, IDisposer<LiveObject> disposer) {
      _getToken = getToken;
      _entityRepository = entityRepository;
      _liveObjectRepository = liveObjectRepository;
      _factory = factory;
      _disposer = disposer;
      var user = new User {ID = 1001};
      _serviceContext = new SessionContext(string.Empty, user, new Profile(), "local", 0.0, string.Empty, null, null);
    }

    public void Dispose() {
      // The flag is set first, so the loop stops at its next check even if aborting fails; an
      // abort failure is only logged.
      _isDisposed = true;
      if (_worker != null) {
        try {
          _worker.Abort();
        }
        catch (Exception ex) {
          _log.Warn(nameof(Dispose), $"{ex.GetType().Name} aborting worker thread: {ex.Message}");
        }
      }
    }

    public bool TryGet(long key, out MediaFrame mediaFrame) {
      lock (_cache) {
        return _cache.TryGetValue(key, out mediaFrame);
      }
    }

    public bool ShouldStart() =>
      Directory.Exists(FileUtils.CombinePath(EnvironmentUtils.GetInstallationDirectory(), "webroot"));

    public void Start() {
      if (ShouldStart()) {
        _worker = new Thread(UpdateCache) {
          Name = "CameraImagerHandler", IsBackground = true, Priority = ThreadPriority.BelowNormal
        };
        _worker.Start();
      }
    }

    private void UpdateCache() {
      _log.Info(nameof(UpdateCache), "Image cache is heating up...");

      var fillingImageCache = true;
      while (!_isDisposed) {
        var ids = _entityRepository.Get();
        foreach (var id in ids) {
          // A failed fetch is retried once. The retry's result is ignored, and any frame already
          // cached for that ID stays in place.
          if (GetAndAddLiveImage(id.ID) != Error.OK) {
            GetAndAddLiveImage(id.ID);
          }
          Thread.Sleep(_intervalBetweenVideoSources);
        }

        if (fillingImageCache) {
          _log.Info(nameof(UpdateCache), "Image cache is filled with all camera images.");
          fillingImageCache = false;
        }

        Thread.Sleep(_intervalBetweenRuns);
      }
    }

    private Error GetAndAddLiveImage(long id) {
      var mediaFrame = GetLiveImage(id);
      // Only successful frames are written, so an error frame never replaces a good image.
      if (mediaFrame.Result == Error.OK) {
        AddLiveImage(id, mediaFrame);
      }

      return mediaFrame.Result;
    }

    private MediaFrame GetLiveImage(long id) {
      try {
        // The token is refreshed on every call; the factory reads it from this context when it has
        // to create a live object.
        _serviceContext.Token = _getToken();

        var newCreated = false;
        if (!_liveObjectRepository.TryGet(id.ToString(), out var liveObject)) {
          newCreated = true;
          liveObject = _factory.Create(_serviceContext, id);
        }

        MediaFrame mf;
        try {
          mf = _liveImageHandler.GetLiveImage(liveObject, 240, false);
        }
        finally {
          // A live object created here is disposed even when GetLiveImage throws; one taken from
          // the repository is left in the repository.
          if (newCreated) {
            _disposer.Dispose(liveObject);
          }
        }

        return mf;
      }
      catch (Exception ex) {
        _log.Error(nameof(GetLiveImage), "Exception occured: " + ex.Message);
      }

      return new MediaFrame(new Error(ErrorCode.GetLiveImageFailed));
    }

    private void AddLiveImage(long key, MediaFrame mediaFrame) {
      lock (_cache) {
        _cache[key] = mediaFrame;
      }
    }
  }
}
