/*
 * Serves still JPEG frames from live and archive cameras, drives pan/tilt/zoom, iris, focus and
 * day/night controls, and tracks per-session streaming objects that run their own connection
 * threads. Each request looks up or creates a camera object in a concurrent dictionary, usually
 * keyed by camera ID combined with session ID. A one-shot TimerWithID on each object tears the
 * camera down once requests stop restarting it. Frames are optionally captioned with camera name
 * and time, scaled and converted to JPEG; when no frame is available a stock image is returned
 * with the failure code as its Result. A background thread started by the constructor polls the
 * enabled cameras of one installation and keeps each camera's latest good frame in a locked cache,
 * and CleanImageHandler stops the tracked objects and that thread.
 */
using System;
using System.Net.Sockets;
using System.Threading;
using System.Timers;
using System.Collections.Generic;
using System.Linq;
using SolneDor.BusinessLogic;
using SolneDor.Base;
using SolneDor.BusinessLogic.HeavyweightEntities;
using SolneDor.Media;
using SolneDor.DataAccess;
using System.Drawing;
using System.Drawing.Imaging;
using SolneDor.ImageResources;

using System.Collections.Concurrent;
using System.IO;




namespace SolneDor.GatewayService
{
    /// <summary>
    /// Holds every camera and streaming object of the gateway. Request methods and timer callbacks
    /// touch the same maps, which is why those maps are ConcurrentDictionary instances used through
    /// IDictionary.
    /// </summary>
    public class CameraImageHandler : SolneDor.VersatileApplicationBase.GatewayService.ICameraImageHandler
    {
        /// <summary>
        /// Ten seconds in milliseconds. It is the removal interval for objects created by
        /// GetLiveImage and GetArchiveImage and the cap on connection waits. Divided by ten (1000
        /// ms), it is the cap on the first-image wait in InitializeLiveObject.
        /// </summary>
        private const int CLEAN_IMAGE_TIMOUT = 10000;

        private readonly ILogger _log = LoggerFactory.GetLogger(typeof(CameraImageHandler));

        #region Private variables

        /// <summary>
        /// Base duration in milliseconds of a pan/tilt/zoom, iris or focus movement before
        /// PTZTimer_Elapsed sets all speeds to zero. SetPanTiltZoom multiplies it by 4 (1000 ms) or
        /// 8 (2000 ms) for larger zoom speeds.
        /// </summary>
        private readonly int _ptzCleanTimeout = 250;

        /// <summary>
        /// Runs ImageCacheRun. It stays null when the constructor finds no webroot directory, so
        /// CleanImageHandler checks it before aborting.
        /// </summary>
        Thread _imageCacheThread;

        /// <summary>
        /// Camera objects for single live frames and camera control. GetLiveImage keys them as
        /// camera ID, underscore, session ID, while SetPanTiltZoom and SetDayNightIrisFocus key
        /// them by the camera ID alone, so the two paths never share an entry.
        /// </summary>
        private readonly IDictionary<String, LiveObject> _liveObjects = new ConcurrentDictionary<String, LiveObject>();
        
        /// <summary>
        /// Archive camera objects keyed by camera ID directly followed by session ID. The same
        /// string is stored in each object's Timer.ID, which RemoveArchiveObjectsOfSession
        /// searches.
        /// </summary>
        private readonly IDictionary<String, ArchiveObject> _archiveObjects = new ConcurrentDictionary<String, ArchiveObject>();

        /// <summary>
        /// Live streaming objects from StartStreaming, keyed by a 32-character lowercase GUID
        /// string that is also the object's UniqueID and Timer.ID.
        /// </summary>
        private readonly IDictionary<String, LiveJPEGObject> _liveImagesFromSts = new ConcurrentDictionary<String, LiveJPEGObject>();

        /// <summary>
        /// Archive streaming objects from StartArchiveStreaming, keyed the same way as the live
        /// streaming map.
        /// </summary>
        private readonly IDictionary<String, ArchiveJPEGObject> _archiveImagesFromSts = new ConcurrentDictionary<String, ArchiveJPEGObject>();

        /// <summary>
        /// Latest good frame per camera entity ID, filled by ImageCacheRun. It is a plain
        /// Dictionary rather than a concurrent one, so the lock taken on the map itself is its only
        /// guard.
        /// </summary>
        private readonly Dictionary<long, MediaFrame> _imageCache = new Dictionary<long, MediaFrame>();

        /// <summary>
        /// Set by CleanImageHandler. ImageCacheRun checks it only at the top of each round, so a
        /// round already in progress, with its 5-second and 30-second sleeps, does not see it.
        /// </summary>
        private bool _shutdown;

        /// <summary>
        /// Installation whose cameras ImageCacheRun polls. Only that loop uses it; every other
        /// method resolves the first entry of InstallationManager.GetInstallationIDs().
        /// </summary>
        private Guid _installationID;
        #endregion

        /// <summary>
        /// Stores the installation ID and starts the cache thread only when a webroot directory
        /// exists under the installation directory. Without that directory no cache is built, and
        /// GetJpegImageFromCache always returns an empty string.
        /// </summary>
        public CameraImageHandler(Guid installationID)
        {
            _installationID = installationID;
            if (Directory.Exists(FileUtils.CombinePath(new[] { EnvironmentUtils.GetInstallationDirectory(), "webroot" })))
            {
                // IsBackground means this thread does not keep the process alive at exit.
                _imageCacheThread = new Thread(ImageCacheRun)
                {
                    Name = "CameraImagerHandler",
                    IsBackground = true,
                    Priority = ThreadPriority.BelowNormal
                };
                _imageCacheThread.Start();
            }
        }

        /// <summary>
        /// Polling loop of the cache thread. Each round reloads the installation and its camera
        /// list, so cameras added or removed are picked up on the next round. The loop ends on
        /// shutdown, on an empty installation ID, or when the installation can no longer be found.
        /// With N enabled cameras a round lasts about N × 5 s plus the 30 s pause, so 4 cameras
        /// give roughly 50 s between refreshes of one camera, not counting the GetLiveImage calls
        /// themselves.
        /// </summary>
        private void ImageCacheRun()
        {
            _log.Info("ImageCacheRun", "Image cache is heating up...");

            //This image set far the first time
            bool firstTime = true;
            while (!_shutdown)
            {
                if (_installationID.Equals(Guid.Empty))
                    break;
                var installation = InstallationManager.GetInstance().GetInstallation(_installationID);
                if (installation == null)
                {
                    break;
                }

                // Entity type 210 selects the entities whose IDs are then passed to GetLiveImage
                // as camera IDs. ToList materializes the set once per round.
                var list = installation.EntityAgent.GetLightweightEntitiesByType((EntityType)210L).ToList();

                foreach (var cam in list)
                {
                    // Entities that are disabled, have a disabled parent or are in error are
                    // skipped, including the 5-second pause. They keep whatever frame the cache
                    // already holds for them.
                    if (installation.EntityAgent.IsEntityAndAllParentsEnabledAndWithoutError(cam.ID))
                    {
                        // The first attempt uses the private overload with stopCameraImmediately
                        // set, so a successful capture releases the camera at once instead of
                        // waiting for the 10-second removal timer. It passes width 240, no
                        // caption, user ID -1 and no session ID.
                        var result = GetLiveImage(cam.ID, 240, false, -1L, String.Empty, true);
                        if (result.Result == Error.OK)
                        {
                            // _imageCache is written on this thread and read by
                            // GetJpegImageFromCache, both under a lock on it.
                            lock (_imageCache)
                            {
                                _imageCache[cam.ID] = result;
                            }
                        }
                        else
                        {
                            // Fallback through the public overload, with the same width and no
                            // caption, but here the camera object stays registered until its timer
                            // fires. It uses the same camera and session ID and therefore the same
                            // key, so any live object left by the first attempt is reused rather
                            // than reopened.
                            result = GetLiveImage(cam.ID, 240, -1L, String.Empty);
                            if (result.Result == Error.OK)
                            {
                                lock (_imageCache)
                                {
                                    _imageCache[cam.ID] = result;
                                }
                            }
                        }
                        // Spaces camera requests 5 s apart; the pause applies only to enabled
                        // cameras.
                        Thread.Sleep(5000);
                    }
                }

                // Logged once, after the first full round.
                if (firstTime)
                {
                    _log.Info("ImageCacheRun", "Image cache is filled with all camera images.");
                    firstTime = false;
                }

                // 30-second pause between rounds; _shutdown is only checked again after it.
                Thread.Sleep(30000);
            }
        }

        /// <summary>
        /// Shuts down every tracked object. Live and archive camera objects get their removal timer
        /// stopped and their agent events detached before the camera is stopped and disposed, so no
        /// callback reaches a disposed camera. Streaming objects only get their timer stopped and
        /// Shutdown set. Each object has its own try, so one failure does not keep the rest from
        /// being closed.
        /// </summary>
        public void CleanImageHandler()
        {
            foreach (var it in _liveObjects.Values)
            {
                try
                {
                    it.Timer.Stop();

                    it.Cam.MediaAgent.ErrorEvent -= it.Camera_OnError;
                    it.Cam.MediaAgent.ServiceEvent -= it.Camera_OnService;

                    it.Cam.Stop();
                    it.Cam.Dispose();
                }
                catch (Exception ex)
                {
                    _log.Error("CleanImageHandler", "Exception occured:", ex.Message);
                }
            }

            foreach (var it in _archiveObjects.Values)
            {
                try
                {
                    it.Timer.Stop();

                    it.Cam.MediaAgent.ErrorEvent -= it.Camera_OnError;
                    it.Cam.MediaAgent.ServiceEvent -= it.Camera_OnService;

                    it.Cam.Stop();
                    it.Cam.Dispose();
                }
                catch (Exception ex)
                {
                    _log.Error("CleanImageHandler", "Exception occured:", ex.Message);
                }
            }

            // Streaming objects own the sockets and connection threads created in StartStreaming;
            // setting Shutdown is the only signal they receive here.
            foreach (LiveJPEGObject liveImagesFromSt in _liveImagesFromSts.Values)
            {
                try
                {
                    liveImagesFromSt.Timer.Stop();
                    liveImagesFromSt.Shutdown = true;
                }
                catch(Exception ex)
                {
                    _log.Error("CleanImageHandler", "Exception occured:", ex.Message);
                }
            }

            foreach (ArchiveJPEGObject archiveImagesFromSt in _archiveImagesFromSts.Values)
            {
                try
                {
                    archiveImagesFromSt.Timer.Stop();
                    archiveImagesFromSt.Shutdown = true;
                }
                catch(Exception ex)
                {
                    _log.Error("CleanImageHandler", "Exception occured:", ex.Message);
                }
            }

            //Stop the image cache thread
            _shutdown = true;
            // The loop checks the flag only once per round, which can be more than 30 s away, so
            // the thread is also aborted.
            if (_imageCacheThread != null)
                _imageCacheThread.Abort();
        }

        #region IGatewayService Members

                #region handles a live cam
        /// <summary>
        /// Overload without a caption; the camera stays registered for reuse by later calls with
        /// the same camera and session.
        /// </summary>
        public MediaFrame GetLiveImage(Int64 id, Int32 imageWidth, long userID, String sessionID)
        {
            return GetLiveImage(id, imageWidth, false, userID, sessionID);
        }

        /// <summary>
        /// Returns a 240-pixel-wide live frame with no caption, no user and no session. If an
        /// exception escapes GetLiveImage, it is logged and the preset E_ACSPLUGIN_GET_IMG_FAILED
        /// frame is returned.
        /// </summary>
        public MediaFrame GetAlarmImage(Int64 id)
        {
            MediaFrame returnFrame = new MediaFrame(new Error(Error.E_ACSPLUGIN_GET_IMG_FAILED));
            try
            {
                returnFrame = GetLiveImage(id, 240, -1L, String.Empty);
            }
            catch (Exception ex)
            {
                _log.Error("GetAlarmImage", "Exception occured: " + ex.Message);
            }
            return returnFrame;
        }

        /// <summary>
        /// Returns the cached frame data as Base64, or an empty string when the camera has no cache
        /// entry. Only frames whose Result was OK are cached, and those passed the JPEG conversion
        /// in ResizeAndPutTextBelow. The encoding runs inside the lock, so a long conversion delays
        /// the cache thread's next write.
        /// </summary>
        public string GetJpegImageFromCache(long entityID)
        {
            string s = string.Empty;
            lock (_imageCache)
            {
                if (_imageCache.ContainsKey(entityID))
                {
                    // FrameData is cast to byte[]; a null array yields an empty string from
                    // GetByteArrayAsBase64.
                    s = GetByteArrayAsBase64((byte[])_imageCache[entityID].FrameData);
                }
            }

            return s;
        }

                #region handles a archive cam

        /// <summary>
        /// Archive frame at the given timestamp, with no stepping and no caption.
        /// </summary>
        public MediaFrame GetArchiveImage(Int64 id, Int32 imageWidth, Int64 timestamp, long userID, String sessionID)
        {
            return GetArchiveImage(id, imageWidth, timestamp, userID, sessionID, StepDirection.NONE);
        }

        /// <summary>
        /// Stepping overload without a caption. The full overload shows how FORWARD, BACKWARD and
        /// NONE choose the archive position.
        /// </summary>
        public MediaFrame GetArchiveImage(Int64 id, Int32 imageWidth, Int64 timestamp, long userID, String sessionID, StepDirection direction)
        {
            return GetArchiveImage(id, imageWidth, timestamp, userID, sessionID, direction, false);
        }

        /// <summary>
        /// Base64 text for image bytes. Returns an empty string for null input or when encoding
        /// throws.
        /// </summary>
        private string GetByteArrayAsBase64(byte[] image)
        {
            try
            {
                if (image != null)
                {
                    return Convert.ToBase64String(image);
                }
            }
            catch(Exception ex)
            {
                _log.Error("GetMemoryAsBase64", " Exception occured:" + ex.Message);
            }

            return string.Empty;
        }

        #endregion

        #endregion

        #endregion

        #region private methods

        #region common methods
        /// <summary>
        /// Scales an image so its width, or its height when portrait is true, becomes pixelSize,
        /// keeping the aspect ratio through a whole-number percentage. For a 640×480 landscape
        /// image with pixelSize 240, the percentage is (int)(24000 / 640.0) = 37, so the height is
        /// (int)(480 × 0.37) = 177 and the width is 240. Because the percentage is truncated, the
        /// other side can come out a little short of the exact ratio (exact would be 180). Null
        /// input or any exception returns null.
        /// </summary>
        private Image GetThumbnail(Image imgFullSize, int pixelSize, bool portrait)
        {
            try
            {
                if (imgFullSize != null)
                {
                    int width = imgFullSize.Width;
                    int height = imgFullSize.Height;

                    int percentage;

                    if (portrait)
                    {
                        percentage = (int)((pixelSize * 100) / (double)height);

                        width = (int)(width * (percentage / 100.0));
                        height = pixelSize;
                    }
                    else
                    {
                        percentage = (int)((pixelSize * 100) / (double)width);

                        height = (int)(height * (percentage / 100.0));
                        width = pixelSize;
                    }

                    //GetThumbnailImageAbort is needed as an argument for GetThumbnailImage, do not remove!
                    Image.GetThumbnailImageAbort callb = AbortThumbnailGeneration;

                    // IntPtr.Zero is the value GetThumbnailImage requires for its callback data
                    // argument.
                    return imgFullSize.GetThumbnailImage(width, height, callb, IntPtr.Zero);
                }          
                return null;
            }
            catch (Exception ex)
            {
                _log.Error("GetThumbnail", "Exception occured:" + ex.Message);
                return null;
            }
        }

        /// <summary>
        /// Scales a frame to newWidth and converts it to JPEG, optionally adding text beneath it
        /// first. Returns true only when the JPEG conversion succeeded. With text, a new frame is
        /// built from the captioned bitmap and replaces the caller's frame only on success; without
        /// text, the caller's frame itself is passed by reference to the resize and conversion
        /// calls. Callers use the frame only when true comes back.
        /// </summary>
        private bool ResizeAndPutTextBelow(ref MediaFrame frame, int newWidth, bool putTextBelow, String text)
        {
            bool erg = false;

            if (putTextBelow)
            {
                // The input is read as raw BGR bytes of frame.Width × frame.Height, matching the
                // ByteArrayTargetFormat in which the callers request frames.
                Image image =
                    ImageProcessing.ConvertBgrbyteArrayToImage(frame.FrameData as byte[], false, frame.Width, frame.Height);
                image = ImageProcessing.PutTextBelowImage(image, text);
                var data = ImageProcessing.ConvertBitmapToBgrByteArray(image as Bitmap);

                // Width and height come from the captioned image, which may differ in size from
                // the original; the original timestamp is kept.
                var newFrame = new MediaFrame(data, frame.TimeStamp, FrameType.GridObjectFrame, image.Width, image.Height);
                // Resizing happens after the caption is added, so the text is scaled together with
                // the image.
                ImageProcessing.ResizeMediaFrameWithoutCopy(ref newFrame, newWidth);

                if (ImageProcessing.ConvertMediaFrame(ref newFrame, MediaFrameTargetFormat.JpegTargetFormat))
                {
                    frame = newFrame;
                    erg = true;
                }
            }
            else
            {
                // Without a caption, the caller's frame is resized and converted in place.
                ImageProcessing.ResizeMediaFrameWithoutCopy(ref frame, newWidth);
                if (ImageProcessing.ConvertMediaFrame(ref frame, MediaFrameTargetFormat.JpegTargetFormat))
                {
                    erg = true;
                }
            }

            return erg;
        }

        /// <summary>
        /// Callback for GetThumbnailImage; returning false means thumbnail generation is never
        /// cancelled.
        /// </summary>
        public bool AbortThumbnailGeneration()
        {
            return false;
        }

        #endregion

                #region handles a live cam

        #region (un)register a live camera stream to the cache
        /// <summary>
        /// Forwards dewarping speeds to the first live streaming object whose session ID equals
        /// sessionID and whose camera ID matches. Returns OK when one was found and Unknown
        /// otherwise. This uses exact equality, unlike the substring test in the removal methods.
        /// </summary>
        public Error SendDewarpingCommands(String sessionID, Int64 cameraID, float panSpeed, float tiltSpeed, float zoomSpeed)
        {
            Error erg = Error.Unknown;
            foreach (var liveJpegImage in _liveImagesFromSts.Values)
            {
                if (liveJpegImage.SessionID.Equals(sessionID) && liveJpegImage.ID == cameraID)
                {
                    liveJpegImage.SendDewarpingCommands(panSpeed, tiltSpeed, zoomSpeed);
                    erg = Error.OK;
                    break;
                }
            }
            return erg;
        }

       
        /// <summary>
        /// One-shot timer callback for objects from StartStreaming. The sender's ID is the
        /// dictionary key. The object is told to shut down, its timer is disposed and the entry is
        /// removed by UniqueID, which equals that key. If the entry is already gone, for example
        /// because RemoveLiveJpegObjectsOfSession removed it, nothing happens.
        /// </summary>
        private void LiveJpegObjectRemover(object sender, ElapsedEventArgs e)
        {
            var test = sender as TimerWithID;
            if (test != null && _liveImagesFromSts.ContainsKey(test.ID))
            {
                var obj = _liveImagesFromSts[test.ID];
                if (obj != null)
                {
                    obj.Timer.Stop();
                    obj.Shutdown = true;
                    obj.Timer.Dispose();

                    _liveImagesFromSts.Remove(obj.UniqueID);
                }

                GC.Collect();
            }
        }

        /// <summary>
        /// Removes live streaming objects whose SessionID contains sessionID as a substring, one
        /// per call. The first match is removed and told to shut down, a full GC is forced, and the
        /// method calls itself again until nothing matches, so recursion depth equals the number of
        /// matches. The removed object's timer keeps running; when it fires, LiveJpegObjectRemover
        /// finds no entry and does nothing.
        /// </summary>
        public void RemoveLiveJpegObjectsOfSession(String sessionID)
        {
            try
            {
                LiveJPEGObject tempObj = null;
                foreach (LiveJPEGObject obj in _liveImagesFromSts.Values)
                {
                    if (obj.SessionID.Contains(sessionID))                  
                    {
                        tempObj = obj;
                        break;
                    }
                }

                if (tempObj != null)
                {
                    try
                    {
                        _liveImagesFromSts.Remove(tempObj.UniqueID);

                        tempObj.Shutdown = true;
                        _log.Debug("RemoveLiveJPEGObjectsOfSession", "Live Object Instance Counter: " + _liveImagesFromSts.Count);
                    }
                    catch (Exception ex)
                    {
                        _log.Error("RemoveLiveJPEGObjectsOfSession", "Exception occured:",  ex.Message);
                    }

                    try {
                         GC.Collect();
                    }
                    catch (Exception exc)
                    {
                        _log.Error("RemoveLiveJPEGObjectsOfSession", "Exception occured:", exc.Message);
                    }

                   RemoveLiveJpegObjectsOfSession(sessionID);
                }
            }
            catch (Exception ex)
            {
                _log.Error("RemoveLiveJPEGObjectsOfSession", "Error at deleting live cams for session ID " + sessionID + " " + ex.Message);
            }
        }

        /// <summary>
        /// Creates a live streaming object for a transcoding channel and starts its connection
        /// thread. Returns null, with nothing registered or started, when transcodingChannelID is
        /// not positive. Nothing in this class restarts the object's 10-second timer, after which
        /// LiveJpegObjectRemover shuts it down.
        /// </summary>
        public LiveJPEGObject StartStreaming(Int64 transcodingChannelID, Int64 entityID, String sessionID)
        {
            LiveJPEGObject lvo = null;
            // The GUID's default string form without hyphens: 32 lowercase hex digits. It serves
            // as dictionary key, UniqueID, Timer.ID and part of the thread name.
            var uniqueID = Guid.NewGuid().ToString().ToLowerInvariant().Replace("-", string.Empty);

            LiveJPEGObject lveObj = new LiveJPEGObject()
                {
                    EntityIdOfChannel = transcodingChannelID,
                    ID = entityID,
                    SessionID = sessionID,
                };

            if (transcodingChannelID > 0)
            {
                // The channel entity is read from the first installation returned by
                // InstallationManager, not from _installationID.
                var transCodingGatewayChannelSolneDorEntity = InstallationManager.GetInstance()
                    .GetInstallation(
                        InstallationManager.GetInstance().GetInstallationIDs()[0]).EntityAgent.GetHeavyweightEntityByID<
                        TransCodingGatewayChannelSolneDorEntity>(transcodingChannelID);
                // The event subscription happens only when the lookup succeeded and the entity's
                // type is 270500 or a subtype of it.
                if (transCodingGatewayChannelSolneDorEntity != null && transCodingGatewayChannelSolneDorEntity.Result == Error.OK
                        && InstallationManager.GetInstance()
                                        .GetInstallation(InstallationManager.GetInstance().GetInstallationIDs()[0])
                                        .IsEqualOrSubtypeOf(270500, transCodingGatewayChannelSolneDorEntity.ReturnValue.Type))
                {
                    lveObj.ChannelEntity = transCodingGatewayChannelSolneDorEntity.ReturnValue;

                    if (lveObj.ChannelEntity != null)
                    {
                        // Subscribes the object's handler so it receives heavyweight events raised
                        // by InstallationManager.
                        InstallationManager.GetInstance().HeavyweightEventReceived += lveObj.RTSPHandler_HeavyweightEventReceived;
                    }
                }

                // Creates a blocking IPv4 TCP socket and stores it on the object; it is not
                // connected here. With linger off, Close returns at once; NoDelay turns off Nagle
                // batching so small writes are sent immediately; DontFragment sets the IP
                // don't-fragment flag.
                lveObj.Socket = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp) { Blocking = true };
                lveObj.Socket.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.Linger, new LingerOption(false, 0));
                lveObj.Socket.NoDelay = true;
                lveObj.Socket.DontFragment = true;

                // This runs whenever the lookup returned a result object, even when its Result was
                // not OK or the type check failed. So ChannelEntity can be set without the event
                // subscription above.
                if (transCodingGatewayChannelSolneDorEntity != null)
                lveObj.ChannelEntity = transCodingGatewayChannelSolneDorEntity.ReturnValue;

                // Run executes on a background thread that does not keep the process alive. The
                // thread starts before UniqueID is set and before the object enters the map.
                lveObj.ConnectionThread = new Thread(lveObj.Run) { Name = "Connection thread for image with unique ID " + uniqueID };

                if (lveObj.ConnectionThread != null)
                {
                    lveObj.ConnectionThread.IsBackground = true;
                    lveObj.ConnectionThread.Start();

                }

                lveObj.UniqueID = uniqueID;
                // From this point on, SendDewarpingCommands, RemoveLiveJpegObjectsOfSession and
                // CleanImageHandler can find the object.
                _liveImagesFromSts.Add(uniqueID, lveObj);

                // Gives the object a 10-second lifetime: with AutoReset false, Elapsed fires once.
                // LiveJpegObjectRemover finds the entry only through Timer.ID, which must equal
                // the key used in Add.
                lveObj.Timer.Elapsed += LiveJpegObjectRemover;
                lveObj.Timer.AutoReset = false;
                lveObj.Timer.Interval = 10000;
                lveObj.Timer.Start();
                lveObj.Timer.ID = uniqueID;

                lvo = lveObj;
            }
            return lvo;
        }

        #endregion

        #region handles multiple live streams from the sts. A new socket is created every time a call comes so the whole port handling needs to be much more restrict
        
        #region archive image from template associated live streaming
        /// <summary>
        /// Archive counterpart of LiveJpegObjectRemover, working on _archiveImagesFromSts.
        /// </summary>
        private void ArchiveJpegObjectRemover(object sender, ElapsedEventArgs e)
        {
            var test = sender as TimerWithID;
            if (test != null && _archiveImagesFromSts.ContainsKey(test.ID))
            {
                var obj = _archiveImagesFromSts[test.ID];
                if (obj != null)
                {
                    obj.Timer.Stop();
                    obj.Shutdown = true;
                    obj.Timer.Dispose();

                    _archiveImagesFromSts.Remove(obj.UniqueID);
                }

                GC.Collect();
            }
        }

        /// <summary>
        /// Archive counterpart of RemoveLiveJpegObjectsOfSession. It removes archive streaming
        /// objects whose SessionID contains sessionID, one per recursive call, and leaves their
        /// timers to fire on a missing entry.
        /// </summary>
        public void RemoveArchiveJpegObjectsOfSession(String sessionID)
        {
            try
            {
                ArchiveJPEGObject tempObj = null;
                foreach (var obj in _archiveImagesFromSts.Values)
                {
                    if (obj.SessionID.Contains(sessionID))
                    {
                        tempObj = obj;
                        break;
                    }
                }

                if (tempObj != null)
                {
                    try
                    {
                        _archiveImagesFromSts.Remove(tempObj.UniqueID);
                        tempObj.Shutdown = true;
                        _log.Debug("RemoveArchiveJPEGObjectsOfSession", "Archive Object Instance Counter: " + _archiveImagesFromSts.Count);
                    }
                    catch (Exception ex)
                    {
                        _log.Error("RemoveArchiveJPEGObjectsOfSession", "Exception occured:", ex.Message);
                    }

                    try{
                         GC.Collect();
                    }
                    catch (Exception exc)
                    {
                        _log.Error("RemoveArchiveJPEGObjectsOfSession", "Exception occured:", exc.Message);
                    }

                    RemoveArchiveJpegObjectsOfSession(sessionID);
                }
            }
            catch (Exception ex)
            {
                _log.Error("RemoveArchiveJPEGObjectsOfSession", "Error at deleting archive cams for session ID " + sessionID + " " + ex.Message);
            }
        }

        /// <summary>
        /// Archive counterpart of StartStreaming: same steps, channel type check, socket options
        /// and 10-second timer, but it registers in _archiveImagesFromSts and uses
        /// ArchiveJpegObjectRemover. Returns null when transcodingChannelID is not positive.
        /// </summary>
        public ArchiveJPEGObject StartArchiveStreaming(Int64 transcodingChannelID, Int64 entityID, String sessionID)
        {
            ArchiveJPEGObject lvo = null;
            var uniqueID = Guid.NewGuid().ToString().ToLowerInvariant().Replace("-", string.Empty);

            ArchiveJPEGObject lveObj = new ArchiveJPEGObject()
            {
                EntityIdOfChannel = transcodingChannelID,
                ID = entityID,
                SessionID = sessionID,
            };

            if (transcodingChannelID > 0)
            {
                var transCodingGatewayChannelSolneDorEntity = InstallationManager.GetInstance()
                    .GetInstallation(
                        InstallationManager.GetInstance().GetInstallationIDs()[0]).EntityAgent.GetHeavyweightEntityByID<
                        TransCodingGatewayChannelSolneDorEntity>(transcodingChannelID);
                if (transCodingGatewayChannelSolneDorEntity != null && transCodingGatewayChannelSolneDorEntity.Result == Error.OK
                    && InstallationManager.GetInstance()
                                    .GetInstallation(InstallationManager.GetInstance().GetInstallationIDs()[0])
                                    .IsEqualOrSubtypeOf(270500, transCodingGatewayChannelSolneDorEntity.ReturnValue.Type))
                {
                    lveObj.ChannelEntity = transCodingGatewayChannelSolneDorEntity.ReturnValue;

                    if (lveObj.ChannelEntity != null)
                    {
                        InstallationManager.GetInstance().HeavyweightEventReceived += lveObj.RTSPHandler_HeavyweightEventReceived;
                    }
                }

                // Same socket settings as for live streams: blocking IPv4 TCP, no linger, no Nagle
                // delay and the don't-fragment flag.
                lveObj.Socket = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp) { Blocking = true };
                lveObj.Socket.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.Linger, new LingerOption(false, 0));
                lveObj.Socket.NoDelay = true;
                lveObj.Socket.DontFragment = true;

                // As in StartStreaming, ChannelEntity is set from any non-null lookup result.
                if (transCodingGatewayChannelSolneDorEntity != null)
                    lveObj.ChannelEntity = transCodingGatewayChannelSolneDorEntity.ReturnValue;

                lveObj.ConnectionThread = new Thread(lveObj.Run) { Name = "Connection thread for image with unique ID " + uniqueID };

                if (lveObj.ConnectionThread != null)
                {
                    lveObj.ConnectionThread.IsBackground = true;
                    lveObj.ConnectionThread.Start();
                }

                lveObj.UniqueID = uniqueID;

                // Registered only after the connection thread has started.
                _archiveImagesFromSts.Add(uniqueID, lveObj);

                // Same 10-second one-shot lifetime as live streaming objects.
                lveObj.Timer.Elapsed += ArchiveJpegObjectRemover;
                lveObj.Timer.AutoReset = false;
                lveObj.Timer.Interval = 10000;
                lveObj.Timer.Start();
                lveObj.Timer.ID = uniqueID;

                lvo = lveObj;
            }

            return lvo;
        }

        #endregion

        #endregion
        #endregion

        #region handles a live cam

        /// <summary>
        /// Sends continuous pan, tilt and zoom speeds to a camera and schedules a stop. Control
        /// objects are keyed by camera ID alone and live 30 s after the last command. Each movement
        /// lasts until PTZTimer_Elapsed zeroes the speeds after 250, 1000 or 2000 ms, depending on
        /// zoom magnitude, so continuous motion needs commands resent within that interval. Returns
        /// the result of SetContinuousZ, a setup error, or Unknown on exception.
        /// </summary>
        public Error SetPanTiltZoom(Int64 id, float panSpeed, float tiltSpeed, float zoomSpeed, Profile userProfile)
        {
            Error erg = Error.Unknown;
            try
            {
                // New camera path. The entity is loaded from the first installation and the camera
                // object ignores user rights; the caller's profile is applied later through
                // SetAlternateUserProfile.
                if (!_liveObjects.ContainsKey(id.ToString()))
                {
                    var cam =
                    InstallationManager.GetInstance().GetInstallation(InstallationManager.GetInstance().
                                                                  GetInstallationIDs()[0]).EntityAgent.
                        GetHeavyweightEntityByID<SolneDor.BusinessLogic.HeavyweightEntities.VideoSourceEntity>(id);
                    if (cam.Result == Error.OK)
                    {
                        // No image processors are attached to this control camera.
                        ICameraGridObject co = new CameraGridObjectImpl(cam.ReturnValue,
                                                                    StreamMode.LiveOrArchive,
                                                                    (List<IImageProcessor>)null);
                        co.IgnoreUserRights = true;
                        erg = co.Init();
                        if (erg == Error.OK)
                        {
                            // Uses the default 30-second removal interval and blocks through the
                            // connection and first-image waits in InitializeLiveObject. A null
                            // result means registration failed, and erg then keeps the OK returned
                            // by Init.
                            LiveObject lveObj = InitializeLiveObject(id.ToString(), co);

                            if (lveObj != null && lveObj.Err != Error.OK)
                            {
                                erg = lveObj.Err;
                            }
                            else
                            {
                                if (lveObj != null)
                                {
                                    lveObj.Cam.MediaAgent.SetAlternateUserProfile(userProfile);
                                    // The pan/tilt result is not checked; only the zoom call sets
                                    // erg.
                                    lveObj.Cam.MediaAgent.SetContinuousPT(panSpeed, tiltSpeed);
                                    erg = lveObj.Cam.MediaAgent.SetContinuousZ(zoomSpeed);
                                }
                            }

                            if (lveObj != null)
                            {
                                // The stop timer is armed even when the object reported an error.
                                lveObj.PTZTimer.Elapsed += PTZTimer_Elapsed;
                                lveObj.PTZTimer.AutoReset = false;

                                // Only the magnitude of the zoom speed chooses the stop delay. For
                                // example, -50 becomes 50, which lies in (33, 66], giving 250 × 4
                                // = 1000 ms; 80 gives 2000 ms; 10 keeps 250 ms.
                                if (zoomSpeed < 0)
                                    zoomSpeed = -1 * zoomSpeed;
                                lveObj.PTZTimer.Interval = _ptzCleanTimeout;

                                //A minimum play around with the camera to get the result quicker...
                                if (zoomSpeed > 33 && zoomSpeed <= 66)
                                {
                                    lveObj.PTZTimer.Interval = _ptzCleanTimeout * 4;
                                }
                                else
                                    if (zoomSpeed > 66)
                                    {
                                        lveObj.PTZTimer.Interval = _ptzCleanTimeout * 8;
                                    }

                                lveObj.PTZTimer.ID = id.ToString();
                                lveObj.PTZTimer.Start();
                            }
                        }
                        else
                        {
                            // Init failed: the unregistered camera object is disposed, and erg
                            // carries Init's error.
                            try
                            {
                                co.Dispose();
                            }
                            catch (Exception ex)
                            {
                                _log.Error("SetPTZ", "Exception occured:", ex.Message);
                            }
                        }
                    }
                }
                else
                {
                    // Existing object: both timers are restarted, so the object stays alive 30 s
                    // from now and the stop delay starts over.
                    LiveObject lvo = _liveObjects[id.ToString()];

                    if (lvo != null)
                    {
                        // Stop then Start restarts the countdown. Detaching before attaching keeps
                        // exactly one LiveObjectRemover subscription, because removing a handler
                        // that is not attached does nothing.
                        lvo.Timer.Stop();
                        // Remove the timer elapsed event.
                        lvo.Timer.Elapsed -= LiveObjectRemover;
                        lvo.Timer.Elapsed += LiveObjectRemover;
                        lvo.Timer.Interval = 30000;
                        lvo.Timer.ID = id.ToString();
                        lvo.Timer.AutoReset = false;
                        lvo.Timer.Start();

                        // PTZTimer is stopped before the new speeds are sent, so a pending stop
                        // from the previous command cannot cancel them.
                        lvo.PTZTimer.Stop();
                        // Remove the timer elapsed event.
                        lvo.PTZTimer.Elapsed -= PTZTimer_Elapsed;
                        lvo.PTZTimer.Elapsed += PTZTimer_Elapsed;
                        lvo.PTZTimer.Interval = _ptzCleanTimeout;
                        lvo.PTZTimer.AutoReset = false;
                        lvo.PTZTimer.ID = id.ToString();

                        // An object whose first-image wait failed keeps Err set. Commands are then
                        // not sent, but the stop timer is still restarted.
                        if (lvo.Err != Error.OK)
                        {
                            erg = lvo.Err;
                        }
                        else
                        {
                            lvo.Cam.MediaAgent.SetAlternateUserProfile(userProfile);
                            lvo.Cam.MediaAgent.SetContinuousPT(panSpeed, tiltSpeed);
                            erg = lvo.Cam.MediaAgent.SetContinuousZ(zoomSpeed);
                        }

                        // Same zoom-magnitude rule as for a new object; it overwrites the interval
                        // set a few lines above.
                        if (zoomSpeed < 0)
                            zoomSpeed = -1 * zoomSpeed;
                        lvo.PTZTimer.Interval = _ptzCleanTimeout;

                        //A minimum play around with the camera to get the result quicker...
                        if (zoomSpeed > 33 && zoomSpeed <= 66)
                        {
                            lvo.PTZTimer.Interval = _ptzCleanTimeout * 4;
                        }
                        else
                            if (zoomSpeed > 66)
                            {
                                lvo.PTZTimer.Interval = _ptzCleanTimeout * 8;
                            }

                        lvo.PTZTimer.Start();
                    }
                }
            }
            catch (Exception ex)
            {
                _log.Error("SetPTZ", "Exception occured: " + ex.Message);
                erg = Error.Unknown;
            }

            return erg;
        }


        /// <summary>
        /// Controls day/night, iris or focus with the same object lifetime and timer handling as
        /// SetPanTiltZoom, except that the stop delay is always 250 ms. PLUS maps to speed 100 and
        /// MINUS to -100; any other command leaves 0. AUTO switches the chosen function to
        /// automatic mode instead. Day/night ignores the speed and passes to SetZeroLux whether the
        /// command is PLUS, and a mode outside the three cases leaves erg at its previous value.
        /// </summary>
        public Error SetDayNightIrisFocus(Int64 id, DNIFMode mode, DNIFCommand command, Profile userProfile)
        {
            Error erg = Error.Unknown;
            try
            {
                if (!_liveObjects.ContainsKey(id.ToString()))
                {
                    var cam =
                        InstallationManager.GetInstance().GetInstallation(
                            InstallationManager.GetInstance().
                                GetInstallationIDs()[0]).EntityAgent.
                            GetHeavyweightEntityByID<SolneDor.BusinessLogic.HeavyweightEntities.VideoSourceEntity>(id);
                    if (cam.Result == Error.OK)
                    {
                        ICameraGridObject co = new CameraGridObjectImpl(cam.ReturnValue,
                                                                        StreamMode.LiveOrArchive,
                                                                        (List<IImageProcessor>) null);
                        co.IgnoreUserRights = true;
                        erg = co.Init();
                        if (erg == Error.OK)
                        {
                            LiveObject lveObj = InitializeLiveObject(id.ToString(), co);

                            if (lveObj != null && lveObj.Err != Error.OK)
                            {
                                erg = lveObj.Err;
                            }
                            else
                            {
                                // For example, MINUS with IRIS calls SetContinuousIris(-100),
                                // while AUTO with FOCUS calls SetAutoFocus(true) and the speed
                                // stays 0.
                                float speed = 0;
                                switch (command)
                                {

                                    case DNIFCommand.PLUS:
                                    {
                                        speed = 100;
                                        break;
                                    }
                                    case DNIFCommand.MINUS:
                                    {
                                        speed = -100;
                                        break;
                                    }
                                }

                                if (lveObj != null)
                                {
                                    lveObj.Cam.MediaAgent.SetAlternateUserProfile(userProfile);
                                    switch (mode)
                                    {
                                        case DNIFMode.DAYNIGHT:
                                            erg = command == DNIFCommand.AUTO ? lveObj.Cam.MediaAgent.SetAutoZeroLux(true) : lveObj.Cam.MediaAgent.SetZeroLux(command == DNIFCommand.PLUS);
                                            break;
                                        case DNIFMode.IRIS:
                                            erg = command == DNIFCommand.AUTO ? lveObj.Cam.MediaAgent.SetAutoIris(true) : lveObj.Cam.MediaAgent.SetContinuousIris(speed);
                                            break;
                                        case DNIFMode.FOCUS:
                                            erg = command == DNIFCommand.AUTO ? lveObj.Cam.MediaAgent.SetAutoFocus(true) : lveObj.Cam.MediaAgent.SetContinuousFocus(speed);
                                            break;
                                    }
                                }
                            }
                            // The stop delay is always the base 250 ms here, so one iris or focus
                            // command moves for a quarter second.
                            if (lveObj != null)
                            {
                                lveObj.PTZTimer.Elapsed += PTZTimer_Elapsed;
                                lveObj.PTZTimer.AutoReset = false;
                                lveObj.PTZTimer.Interval = _ptzCleanTimeout;
                                lveObj.PTZTimer.ID = id.ToString();
                                lveObj.PTZTimer.Start();
                            }
                            
                        }

                        
                    }
                }
                else
                {
                    // Existing object path; timer handling is identical to SetPanTiltZoom.
                    LiveObject lvo = _liveObjects[id.ToString()];

                    if (lvo != null)
                    {
                        lvo.Timer.Stop();
                        // Remove the timer elapsed event.
                        lvo.Timer.Elapsed -= LiveObjectRemover;
                        lvo.Timer.Elapsed += LiveObjectRemover;
                        lvo.Timer.Interval = 30000;
                        lvo.Timer.ID = id.ToString();
                        lvo.Timer.AutoReset = false;
                        lvo.Timer.Start();

                        lvo.PTZTimer.Stop();
                        // Remove the timer elapsed event.
                        lvo.PTZTimer.Elapsed -= PTZTimer_Elapsed;
                        lvo.PTZTimer.Elapsed += PTZTimer_Elapsed;
                        lvo.PTZTimer.Interval = _ptzCleanTimeout;
                        lvo.PTZTimer.AutoReset = false;
                        lvo.PTZTimer.ID = id.ToString();

                        if (lvo.Err != Error.OK)
                        {
                            erg = lvo.Err;
                        }
                        else
                        {
                            float speed = 0;
                            switch (command)
                            {
                                case DNIFCommand.PLUS:
                                    {
                                        speed = 100;
                                        break;
                                    }
                                case DNIFCommand.MINUS:
                                    {
                                        speed = -100;
                                        break;
                                    }
                            }

                            lvo.Cam.MediaAgent.SetAlternateUserProfile(userProfile);
                            switch (mode)
                            {
                                case DNIFMode.DAYNIGHT:
                                    erg = command == DNIFCommand.AUTO ? lvo.Cam.MediaAgent.SetAutoZeroLux(true) : lvo.Cam.MediaAgent.SetZeroLux(command == DNIFCommand.PLUS);
                                    break;
                                case DNIFMode.IRIS:
                                    erg = command == DNIFCommand.AUTO ? lvo.Cam.MediaAgent.SetAutoIris(true) : lvo.Cam.MediaAgent.SetContinuousIris(speed);
                                    break;
                                case DNIFMode.FOCUS:
                                    erg = command == DNIFCommand.AUTO ? lvo.Cam.MediaAgent.SetAutoFocus(true) : lvo.Cam.MediaAgent.SetContinuousFocus(speed);
                                    break;
                            }

                        }

                        lvo.PTZTimer.Start();
                    }
                }
            }
            catch (Exception ex)
            {
                _log.Error("SetPTZ", "Exception occured: " + ex.Message);
                erg = Error.Unknown;
            }

            return erg;
        }

        /// <summary>
        /// Shared stop handler for movement commands. It sets pan, tilt, zoom, focus and iris
        /// speeds to zero on the camera whose key is the timer's ID. Day/night and automatic modes
        /// are not reset. If the object has already been removed, nothing happens.
        /// </summary>
        private void PTZTimer_Elapsed(object sender, ElapsedEventArgs e)
        {
            var test = sender as TimerWithID;
            if (test != null && _liveObjects.ContainsKey(test.ID))
            {
                try
                {
                    LiveObject lvo = _liveObjects[test.ID];

                    if (lvo != null)
                    {
                        lvo.Cam.MediaAgent.SetContinuousPT(0, 0);
                        lvo.Cam.MediaAgent.SetContinuousZ(0);

                        lvo.Cam.MediaAgent.SetContinuousFocus(0);
                        lvo.Cam.MediaAgent.SetContinuousIris(0);
                        
                    }
                }
                catch (Exception ex)
                {
                    _log.Error("PTZTimer_Elapsed", "Exception occured:", ex.Message);
                }
            }
        }

        #region (un)register a live camera stream to the cache

        /// <summary>
        /// Public live-frame overload that keeps the camera registered for reuse.
        /// </summary>
        public MediaFrame GetLiveImage(Int64 id, Int32 imageWidth, Boolean timestampBelow, long userID, String sessionID)
        {
            return GetLiveImage(id, imageWidth, timestampBelow, userID, sessionID, false);
        }

        /// <summary>
        /// Core live-frame path. The first call for a camera and session opens the camera, waits
        /// for a connection and a first frame, and registers the object for 10 s; later calls
        /// within that window reuse it and restart the window. The frame is captioned if asked,
        /// scaled to imageWidth and converted to JPEG. When no frame is available, a stock image is
        /// returned with the failure code as its Result, so callers can tell it from a real frame.
        /// Exceptions are logged and yield the preset failure frame.
        /// </summary>
        private MediaFrame GetLiveImage(Int64 id, Int32 imageWidth, Boolean timestampBelow, long userID, String sessionID, bool stopCameraImmediately)
        {
            MediaFrame returnFrame = new MediaFrame(new Error(Error.E_ACSPLUGIN_GET_IMG_FAILED));
            try
            {
                //The map and the camera image list contains cams from different users so the session id is necessary because the user id often comes to late!
                String key = id.ToString() + "_" + sessionID;
                if (!_liveObjects.ContainsKey(key))
                {
                    var cam =
                        InstallationManager.GetInstance().GetInstallation(
                            InstallationManager.GetInstance().
                                GetInstallationIDs()[0]).EntityAgent.
                            GetHeavyweightEntityByID<SolneDor.BusinessLogic.HeavyweightEntities.VideoSourceEntity>(id);

                    if (cam.Result == Error.OK)
                    {
                        // Unlike the control path, this camera object is created with the caller's
                        // user ID and does not ignore user rights.
                        ICameraGridObject co = new CameraGridObjectImpl(cam.ReturnValue,
                                                                        StreamMode.LiveOrArchive, userID);

                        Error erg;

                        if ((erg = co.Init()) == Error.OK)
                        {
                            // Can block about 5.25 s for the connection and 1.5 s for the first
                            // image (see InitializeLiveObject). The 10-second removal timer is
                            // already running during those waits.
                            LiveObject lveObj = InitializeLiveObject(key, co, CLEAN_IMAGE_TIMOUT);
                            MediaFrame frame = new MediaFrame(new Error(Error.E_ACSPLUGIN_GET_IMG_FAILED));
                            if (lveObj != null && lveObj.Err == Error.OK)
                            {
                                frame = lveObj.Image;
                            }

                            if (frame.Result == Error.OK)
                            {
                                // The caption is the camera entity name, then the short date and
                                // long time of the frame's timestamp, formatted with the current
                                // culture.
                                DateTime timestamp = TimeConversion.LongToDateTime(frame.TimeStamp);

                                if (lveObj != null)
                                {
                                    var timeString = lveObj.Cam.Entity.Name + " " + timestamp.ToShortDateString() + " " + timestamp.ToLongTimeString();
                                    // If resizing or conversion fails, returnFrame keeps the
                                    // preset failure frame, not the raw frame.
                                    if (ResizeAndPutTextBelow(ref frame, imageWidth, timestampBelow, timeString))
                                    {
                                        returnFrame = frame;
                                    }
                                }                            

                                // Closes the object at once by calling the timer handler directly;
                                // the cache thread relies on this. It happens only after a good
                                // frame; on the fallback path the object waits for its timer.
                                if (stopCameraImmediately)
                                {
                                    // When lveObj is null, the sender is null and
                                    // LiveObjectRemover does nothing.
                                    LiveObjectRemover(lveObj != null ? lveObj.Timer : null, null);
                                }
                            }
                            else
                            {
                                _log.Info("GetLiveImage",
                                                   "No image retrieved from the camera management, taking the SolneDor background logo.");
                                // Fallback: stock image 11004 at size 640 is scaled to imageWidth
                                // and drawn onto a white bitmap, so transparent areas come out
                                // white in the JPEG.
                                Image noImageFound = ImageCacheManager.GetImage(Guid.Empty, 11004, 640);
                                Image img = GetThumbnail(noImageFound, imageWidth, false);

                                using (Bitmap resizedBMP = new Bitmap(img.Width, img.Height))
                                {
                                    using (Graphics graphics = Graphics.FromImage(resizedBMP))
                                    {
                                        graphics.Clear(Color.White);
                                        graphics.DrawImageUnscaled(img, 0, 0);
                                    }
                                    returnFrame = new MediaFrame(
                                        ImageProcessing.ConvertBitmapToBgrByteArray(resizedBMP), 0,
                                        FrameType.GridObjectFrame, frame.Result);

                                    // Width and height are set separately because this constructor
                                    // takes only data, timestamp, frame type and result.
                                    returnFrame.Width = img.Width;
                                    returnFrame.Height = img.Height;
                                    ImageProcessing.ConvertMediaFrame(ref returnFrame,
                                                                      MediaFrameTargetFormat
                                                                          .JpegTargetFormat);

                                }
                            }
                        }
                        else
                        {
                            try
                            {
                                co.Dispose();
                            }
                            catch (Exception ex)
                            {
                                _log.Error("GetLiveImage", "Exception occured:", ex.Message);
                            }
                        }
                    }
                }
                else
                {
                    // Reuse path: restarting the 10-second window on every call keeps the camera
                    // open for as long as a client requests frames more often than that.
                    LiveObject lvo = _liveObjects[key];

                    if (lvo != null)
                    {
                        // AutoReset is not set again here; it stays false from
                        // InitializeLiveObject.
                        lvo.Timer.Stop();
                        // Remove the timer elapsed event.
                        lvo.Timer.Elapsed -= LiveObjectRemover;
                        lvo.Timer.Elapsed += LiveObjectRemover;
                        lvo.Timer.Interval = CLEAN_IMAGE_TIMOUT;
                        lvo.Timer.ID = key;
                        lvo.Timer.Start();


                        MediaFrame frame = new MediaFrame(new Error(Error.E_ACSPLUGIN_GET_IMG_FAILED));

                        // An object whose first-image wait failed returns the stock image with its
                        // stored error on every call until its timer removes it.
                        if (lvo.Err != Error.OK)
                        {
                            Image noImageFound = ImageCacheManager.GetImage(Guid.Empty, 11004, 640);
                            Image img = GetThumbnail(noImageFound, imageWidth, false);

                            using (Bitmap resizedBMP = new Bitmap(img.Width, img.Height))
                            {
                                using (Graphics graphics = Graphics.FromImage(resizedBMP))
                                {
                                    graphics.Clear(Color.White);
                                    graphics.DrawImageUnscaled(img, 0, 0);
                                }
                                returnFrame = new MediaFrame(
                                    ImageProcessing.ConvertBitmapToBgrByteArray(resizedBMP), 0,
                                    FrameType.GridObjectFrame, lvo.Err);

                                returnFrame.Width = img.Width;
                                returnFrame.Height = img.Height;
                                ImageProcessing.ConvertMediaFrame(ref returnFrame,
                                                                  MediaFrameTargetFormat
                                                                      .JpegTargetFormat);

                            }

                        }
                        else
                        {
                            try
                            {
                                if (lvo.Err == Error.OK)
                                {
                                    frame = lvo.Image;
                                }
                            }
                            catch (Exception ex)
                            {
                                _log.Error("GetLiveImage", "Exception occured:", ex.Message);
                            }

                            if (frame.Result == Error.OK)
                            {
                                DateTime timestamp = TimeConversion.LongToDateTime(frame.TimeStamp);

                                string timeString = lvo.Cam.Entity.Name + " " + timestamp.ToShortDateString() + " " + timestamp.ToLongTimeString();
                                if (ResizeAndPutTextBelow(ref frame, imageWidth, timestampBelow, timeString))
                                {
                                    returnFrame = frame;
                                }
                            }
                            else
                            {
                                _log.Info("GetLiveImage", "No image retrieved from the camera management, taking the SolneDor background logo.");
                                Image noImageFound = ImageCacheManager.GetImage(Guid.Empty, 11004, 640);
                                Image img = GetThumbnail(noImageFound, imageWidth, false);

                                using (Bitmap resizedBMP = new Bitmap(img.Width, img.Height))
                                {
                                    using (Graphics graphics = Graphics.FromImage(resizedBMP))
                                    {
                                        graphics.Clear(Color.White);
                                        graphics.DrawImageUnscaled(img, 0, 0);
                                    }
                                    returnFrame = new MediaFrame(
                                        ImageProcessing.ConvertBitmapToBgrByteArray(resizedBMP), 0,
                                        FrameType.GridObjectFrame, frame.Result);

                                    returnFrame.Width = img.Width;
                                    returnFrame.Height = img.Height;
                                    ImageProcessing.ConvertMediaFrame(ref returnFrame,
                                                                      MediaFrameTargetFormat
                                                                          .JpegTargetFormat);
                                }
                            }
                        }
                    }
                }

            }
            catch (Exception ex)
            {
                _log.Error("GetLiveImage", "Exception occured: " + ex.Message + ex.StackTrace);
            }

            return returnFrame;
        }

        /// <summary>
        /// Timer callback that closes a live camera object. It stops both timers, detaches the
        /// agent events, stops and disposes the camera, disposes the timers and removes the entry
        /// under the timer's ID. GetLiveImage also calls it directly with the object's timer as
        /// sender. Cam is cleared whether or not Stop or Dispose threw.
        /// </summary>
        private void LiveObjectRemover(object sender, ElapsedEventArgs e)
        {
            var test = sender as TimerWithID;
            if (test != null && _liveObjects.ContainsKey(test.ID))
            {
                var obj = _liveObjects[test.ID];
                if (obj != null)
                {
                    obj.Timer.Stop();
                    obj.PTZTimer.Stop();

                    if (obj.Cam != null)
                    {
                        try
                        {
                            obj.Cam.MediaAgent.ErrorEvent -= obj.Camera_OnError;
                            obj.Cam.MediaAgent.ServiceEvent -= obj.Camera_OnService;
                        }
                        catch (Exception ex)
                        {
                            _log.Error("LiveObjectRemover", "Exception occured:", ex.Message);
                        }

                        try
                        {
                            obj.Cam.Stop();
                            obj.Cam.Dispose();
                        }
                        catch(Exception ex)
                        {
                            _log.Error("LiveObjectRemover", "Error Disposing live cam object " + ex.Message);
                        }
                    }

                    obj.Cam = null;
                    obj.Timer.Dispose();
                    obj.PTZTimer.Dispose();

                    // Removal by key deletes whatever object is stored under that key at this
                    // moment.
                    _liveObjects.Remove(test.ID);
                }

                GC.Collect();
            }
        }

        /// <summary>
        /// Creates and registers a live camera object. It subscribes for frames in raw byte form,
        /// hooks the agent's error and service events, starts the one-shot removal timer, adds the
        /// entry under id, then waits for a connection and a first frame. If registration or the
        /// connection wait throws, the setup is undone and null is returned. Otherwise the object
        /// is returned, with Err set to E_ACSPLUGIN_GET_IMG_FAILED if no frame arrived in time. The
        /// caller's thread is blocked during the waits.
        /// </summary>
        private LiveObject InitializeLiveObject(string id, ICameraGridObject cam, int timerInterval = 30000)
        {
            string method = "InitializeLiveObject";
            LiveObject lvo = new LiveObject(id, cam);

            // Frames arrive through the object's callback; the waits below poll Connected and
            // NewImage instead of receiving a frame directly.
            cam.RequestLiveFrames(lvo.SingleFrameReadyCallback, MediaFrameTargetFormat.ByteArrayTargetFormat);

            lvo.Cam.MediaAgent.ErrorEvent += lvo.Camera_OnError;
            lvo.Cam.MediaAgent.ServiceEvent += lvo.Camera_OnService;

            lvo.Timer.Elapsed += LiveObjectRemover;
            lvo.Timer.AutoReset = false;
            lvo.Timer.Interval = timerInterval;
            lvo.Timer.Start();
            // Timer.ID must equal the dictionary key for LiveObjectRemover and PTZTimer_Elapsed to
            // find the object.
            lvo.Timer.ID = id;


            try
            {
                // Add throws ArgumentException when another call has already registered this key;
                // the catch below then undoes this object's setup.
                _liveObjects.Add(id, lvo);

                //A minimum play around with the camera to get the result quicker...
                int counter = 0;
                // Waits for the agent to connect. Each pass sleeps 250 ms but adds 500 to counter,
                // so the loop stops after the pass where counter exceeds 10000: 21 passes, about
                // 5.25 s of sleep. If the camera never connects, the method moves on without an
                // error, and the image wait below decides the outcome.
                while (!lvo.Cam.MediaAgent.Connected)
                {
                    Thread.Sleep(250);

                    counter = counter + 500;
                    if (counter > CLEAN_IMAGE_TIMOUT)
                    {                            
                        break;
                    }
                }
            }
            catch (Exception ex)
            {
                _log.Error(method, "This should never happen. Mismatch at live camera list for camera: " + id + " Exception message: " + ex.Message);

                // The setup is undone in reverse: stop the timer, detach the events, stop and
                // dispose the camera, dispose the timer, then remove the entry.
                lvo.Timer.Stop();

                try
                {
                    if (lvo.Cam != null)
                    {
                        try
                        {
                            try
                            {
                                lvo.Cam.MediaAgent.ErrorEvent -= lvo.Camera_OnError;
                                lvo.Cam.MediaAgent.ServiceEvent -= lvo.Camera_OnService;
                            }
                            catch (Exception exc)
                            {
                                _log.Error(method, "Exception occured:", exc.Message);
                            }

                            lvo.Cam.Stop();
                            lvo.Cam.Dispose();

                            lvo.Cam = null;
                        }
                        catch (Exception exc)
                        {
                            _log.Error(method, "ErrorDisposing cam:", exc.Message);
                        }
                    }

                    //Dispose the objects
                    lvo.Timer.Dispose();

                    try
                    {
                        // Removes the entry under lvo.ID only while it holds this object. An entry
                        // registered by another caller under the same key stays in place.
                        _liveObjects.Remove(new KeyValuePair<String, LiveObject>(lvo.ID, lvo));
                    }
                    catch (Exception exc)
                    {
                        _log.Error(method, "Exception occured:", exc.Message);
                    }
                }
                catch (Exception exc)
                {
                    _log.Error(method, "Exception occured:", exc.Message);
                }

                // Null tells the caller that the camera could not be registered, and it makes the
                // image wait below skip.
                lvo = null;
            }

            try
            {
                //Play the timeout if no image is available.
                int counter = 0;
                // Waits for the first frame, 500 ms per pass. It gives up once counter exceeds
                // 1000, which is after the third pass at 1500 ms, and marks the object with
                // E_ACSPLUGIN_GET_IMG_FAILED. The object stays registered with that error.
                if (lvo != null && !lvo.NewImage)
                {
                    while (!lvo.NewImage)
                    {
                        Thread.Sleep(500);
                        counter = counter + 500;
                        if (counter > CLEAN_IMAGE_TIMOUT / 10)
                        {
                            lvo.Err = new Error(Error.E_ACSPLUGIN_GET_IMG_FAILED);
                            break;
                        }
                    }
                }
            }
            catch (Exception exc)
            {
                _log.Error(method, "Exception occured:", exc.Message);
            }

            return lvo;
        }

        #endregion
        #endregion

        #region handles a archive cam

        /// <summary>
        /// Core archive-frame path, with one camera object per camera and session. The first call
        /// opens an archive-only camera, waits up to about 10.5 s for it to connect, fetches the
        /// frame and registers the object with a 10-second removal timer. Later calls step from the
        /// given timestamp and restart that timer. Frames are captioned, scaled and converted to
        /// JPEG as for live images; a missing frame yields the stock image with the failure Result,
        /// and setup errors leave the preset E_JPEG_CONVERSION_FAILED frame.
        /// </summary>
        public MediaFrame GetArchiveImage(Int64 id, Int32 imageWidth, Int64 timestamp, long userID, String sessionID,
                                          StepDirection direction, Boolean timestampBelow)
        {
            //For a NONE signal the applications still needs an image so go on
            MediaFrame returnFrame = new MediaFrame(new Error(Error.E_JPEG_CONVERSION_FAILED));
            try
            {
                //The map and the camera image list contains cams from different users so the session id is necessary because the user id often comes to late!
                String key = id.ToString() + sessionID;
                // The key is the camera ID followed directly by the session ID, without the
                // underscore the live key uses.
                if (!_archiveObjects.ContainsKey(key))
                {
                    var cam =
                                    InstallationManager.GetInstance().GetInstallation(
                                        InstallationManager.GetInstance().
                                            GetInstallationIDs()[0]).EntityAgent.
                                        GetHeavyweightEntityByID<SolneDor.BusinessLogic.HeavyweightEntities.VideoSourceEntity>(id);
                    if (cam.Result == Error.OK)
                    {
                        ICameraGridObject co = new CameraGridObjectImpl(cam.ReturnValue,
                                                                        StreamMode.ArchiveOnly, userID);

                        if (co.Init() == Error.OK)
                        {
                            //A minimum play around with the camera to get the result quicker...
                            int counter = 0;
                            // Each pass sleeps 500 ms and adds 500, stopping once counter exceeds
                            // 10000: 21 passes, about 10.5 s. The frame request below runs even if
                            // the camera never connected.
                            if (!co.MediaAgent.Connected)
                            {
                                while (!co.MediaAgent.Connected)
                                {
                                    Thread.Sleep(500);

                                    counter = counter + 500;
                                    if (counter > CLEAN_IMAGE_TIMOUT)
                                    {
                                        break;
                                    }
                                }
                            }

                            var archiveObject = new ArchiveObject(key,
                                                                       co, userID);

                            // First request: BACKWARD asks for the last frame up to timestamp - 1,
                            // while FORWARD and NONE both ask for the first frame from timestamp
                            // itself. On the reuse path, FORWARD adds 1 and NONE uses GotoMode.To
                            // instead.
                            MediaFrame frame = direction == StepDirection.BACKWARD ? 
                                archiveObject.Cam.RequestArchiveFrame(GotoMode.To, timestamp - 1, MediaFrameTargetFormat.ByteArrayTargetFormat) : 
                                archiveObject.Cam.RequestArchiveFrame(GotoMode.From, timestamp, MediaFrameTargetFormat.ByteArrayTargetFormat);
                          
                            // The frame is requested before the events are hooked and before the
                            // object is registered, so the request happens whether or not
                            // registration succeeds.
                            archiveObject.Cam.MediaAgent.ErrorEvent += archiveObject.Camera_OnError;
                            archiveObject.Cam.MediaAgent.ServiceEvent += archiveObject.Camera_OnService;

                            // 10-second one-shot removal; the reuse path restarts it with the same
                            // interval.
                            archiveObject.Timer.Elapsed += ArchiveObjectRemover;
                            archiveObject.Timer.AutoReset = false;
                            archiveObject.Timer.Interval = CLEAN_IMAGE_TIMOUT;
                            archiveObject.Timer.Start();
                            archiveObject.Timer.ID = key;

                            try
                            {
                                // Add throws ArgumentException when another call has already
                                // registered this key; the catch undoes this object's setup.
                                _archiveObjects.Add(key, archiveObject);
                                _log.Debug("GetArchiveImage", "Archive Object Instance Counter: " + _archiveObjects.Count);
                            }
                            catch (Exception ex)
                            {
                                _log.Error("GetArchiveImage", string.Format("This should never happen. Mismatch at archive camera list for user: {0} and session ID: {1} for camera: {2} Exception message: {3}", userID, sessionID, id, ex.Message));
 
                                archiveObject.Timer.Stop();

                                try
                                {
                                    if (archiveObject.Cam != null)
                                    {
                                        try
                                        {
                                            // The user is looked up so the camera can be stopped
                                            // with the user's name and ID before the plain Stop.
                                            // If the lookup fails, only the plain Stop runs.
                                            SolneDor.BusinessLogic.HeavyweightEntities.User user = null;
                                            MethodResult<SolneDor.BusinessLogic.HeavyweightEntities.User> erg = null;
                                            try
                                            {
                                                erg = InstallationManager.GetInstance().GetInstallation(
                                                    InstallationManager.GetInstance().
                                                        GetInstallationIDs()[0]).EntityAgent.
                                                    GetHeavyweightEntityByID
                                                        <SolneDor.BusinessLogic.HeavyweightEntities.User>(
                                                            archiveObject.UserID);
                                                if (erg.Result == Error.OK)
                                                {
                                                    user = erg.ReturnValue;
                                                }
                                            }
                                            catch (Exception exc)
                                            {
                                                _log.Error("GetArchiveImage", "Exception occured:", exc.Message);
                                            }
                                            try
                                            {
                                                archiveObject.Cam.MediaAgent.ErrorEvent -= archiveObject.Camera_OnError;
                                                archiveObject.Cam.MediaAgent.ServiceEvent -= archiveObject.Camera_OnService;
                                            }
                                            catch (Exception exc)
                                            {
                                                _log.Error("GetArchiveImage", "Exception occured:", exc.Message);
                                            }
                                            if (user != null && erg.Result == Error.OK)
                                                archiveObject.Cam.Stop(user.Name, archiveObject.UserID);

                                            archiveObject.Cam.Stop();
                                            archiveObject.Cam.Dispose();

                                            archiveObject.Cam = null;
                                        }
                                        catch (Exception exc)
                                        {
                                            _log.Error("GetArchiveImage", "ErrorDisposing cam:" + exc.Message);
                                        }
                                    }

                                    //Dispose the objects
                                    archiveObject.Timer.Dispose();

                                    try
                                    {
                                        // Pair removal deletes the entry only while it still holds
                                        // this object, so an object registered by another call
                                        // stays in place.
                                        _archiveObjects.Remove(new KeyValuePair<String, ArchiveObject>(archiveObject.ID, archiveObject));
                                    }
                                    catch (Exception exc)
                                    {
                                        _log.Error("GetArchiveImage", "Exception occured:", exc.Message);
                                    }
                                }
                                catch (Exception exc)
                                {
                                    _log.Error("GetArchiveImage", "Exception occured:", exc.Message);
                                }

                                // With archiveObject null, a good frame is not used below and the
                                // preset failure frame is returned.
                                archiveObject = null;
                            }

                            if (frame.Result == Error.OK)
                            {
                                DateTime timestamp1 = TimeConversion.LongToDateTime(frame.TimeStamp);

                                if (archiveObject != null)
                                {
                                    var timeString = archiveObject.Cam.Entity.Name + " " + timestamp1.ToShortDateString() + " " + timestamp1.ToLongTimeString();
                                    if (ResizeAndPutTextBelow(ref frame, imageWidth, timestampBelow, timeString))
                                    {
                                        returnFrame = frame;
                                    }
                                }
                            }
                            else
                            {
                                _log.Info("GetArchiveImage",
                                                    "No image retrieved from the camera management, taking the SolneDor background logo.");
                                Image noImageFound = ImageCacheManager.GetImage(Guid.Empty, 11004, 640);
                                Image img = GetThumbnail(noImageFound, imageWidth, false);

                                using (Bitmap resizedBMP = new Bitmap(img.Width, img.Height))
                                {
                                    using (Graphics graphics = Graphics.FromImage(resizedBMP))
                                    {
                                        graphics.Clear(Color.White);
                                        graphics.DrawImageUnscaled(img, 0, 0);
                                    }
                                    returnFrame = new MediaFrame(
                                                       ImageProcessing.ConvertBitmapToBgrByteArray(resizedBMP), 0,
                                                       FrameType.GridObjectFrame, frame.Result);

                                    returnFrame.Width = img.Width;
                                    returnFrame.Height = img.Height;
                                    ImageProcessing.ConvertMediaFrame(ref returnFrame,
                                                                      MediaFrameTargetFormat
                                                                          .JpegTargetFormat);

                                }
                            }
                        }
                        else
                        {
                            try
                            {
                                co.Dispose();
                            }
                            catch (Exception ex)
                            {
                                _log.Error("GetArchiveImage", "Exception occured:", ex.Message);
                            }
                        }
                    }
                }
                else
                {
                    // Reuse path: the frame is requested from the stored camera object before its
                    // removal timer is restarted.
                    ArchiveObject obj = _archiveObjects[key];

                    if (obj != null)
                    {
                        MediaFrame frame;

                        switch (direction)
                        {
                            // With timestamp T, FORWARD gets the first frame from T + 1, BACKWARD
                            // the last frame up to T - 1, and NONE the last frame up to T.
                            case StepDirection.FORWARD:
                                frame = obj.Cam.RequestArchiveFrame(GotoMode.From, timestamp + 1, MediaFrameTargetFormat.ByteArrayTargetFormat);
                                break;
                            case StepDirection.BACKWARD:
                                frame = obj.Cam.RequestArchiveFrame(GotoMode.To, timestamp - 1, MediaFrameTargetFormat.ByteArrayTargetFormat);
                                break;
                            default:
                                frame = obj.Cam.RequestArchiveFrame(GotoMode.To, timestamp, MediaFrameTargetFormat.ByteArrayTargetFormat);
                                break;
                        }

                        // Restarting keeps the object alive 10 s past the latest request. Elapsed
                        // has been hooked since creation, so no new subscription is needed.
                        obj.Timer.Stop();
                        obj.Timer.Interval = 10000;
                        obj.Timer.Start();

                        // Uses the same stock-image fallback as the first-call path, carrying the
                        // request's failure Result.
                        if (frame.Result != Error.OK)
                        {
                            _log.Info("GetArchiveImage", "No image retrieved from the camera management, taking the SolneDor background logo.");
                            Image noImageFound = ImageCacheManager.GetImage(Guid.Empty, 11004, 640);
                            Image img = GetThumbnail(noImageFound, imageWidth, false);

                            using (Bitmap resizedBMP = new Bitmap(img.Width, img.Height))
                            {
                                using (Graphics graphics = Graphics.FromImage(resizedBMP))
                                {
                                    graphics.Clear(Color.White);
                                    graphics.DrawImageUnscaled(img, 0, 0);
                                }
                                returnFrame = new MediaFrame(
                                                   ImageProcessing.ConvertBitmapToBgrByteArray(resizedBMP), 0,
                                                   FrameType.GridObjectFrame, frame.Result);

                                returnFrame.Width = img.Width;
                                returnFrame.Height = img.Height;
                                ImageProcessing.ConvertMediaFrame(ref returnFrame,
                                                                  MediaFrameTargetFormat
                                                                      .JpegTargetFormat);

                            }
                        }
                        else
                        {
                            DateTime timestamp1 = TimeConversion.LongToDateTime(frame.TimeStamp);

                            var timeString = obj.Cam.Entity.Name + " " + timestamp1.ToShortDateString() + " " + timestamp1.ToLongTimeString();
                            if (ResizeAndPutTextBelow(ref frame, imageWidth, timestampBelow, timeString))
                            {
                                returnFrame = frame;
                            }
                        }

                    }
                }

            }
            catch (Exception ex)
            {
                _log.Error("GetArchiveImage", "Exception occured: " + ex.Message);
            }

            return returnFrame;
        }


        /// <summary>
        /// Closes archive camera objects whose Timer.ID contains sessionID as a substring; that ID
        /// holds the key, camera ID followed by session ID. Each call handles one object: remove it
        /// from the map, detach its events, stop the camera (with the user's name when the user can
        /// be resolved), then dispose the camera and timer and force a full GC. The method then
        /// calls itself until nothing matches.
        /// </summary>
        public void RemoveArchiveObjectsOfSession(String sessionID)
        {

            try
            {
                ArchiveObject tempObj = null;
                foreach (ArchiveObject obj in _archiveObjects.Values)
                {
                    if (obj.Timer.ID.Contains(sessionID))
                     {
                        // The timer is stopped before removal so it does not fire for an object
                        // that is being closed.
                        obj.Timer.Stop();
                        tempObj = obj;
                        break;
                    }
                }

                if (tempObj != null)
                {
                    var key = tempObj.Timer.ID;
                    try
                    {
                        _archiveObjects.Remove(key);

                        if (tempObj.Cam != null)
                        {
                            try
                            {

                                SolneDor.BusinessLogic.HeavyweightEntities.User user = null;
                                MethodResult<SolneDor.BusinessLogic.HeavyweightEntities.User> erg = null;
                                try
                                {
                                    erg = InstallationManager.GetInstance().GetInstallation(
                                        InstallationManager.GetInstance().GetInstallationIDs()[0]).
                                        EntityAgent.GetHeavyweightEntityByID<SolneDor.BusinessLogic.HeavyweightEntities.User>(tempObj.UserID);
                                    if (erg.Result == Error.OK)
                                    {
                                        user = erg.ReturnValue;
                                    }
                                }
                                catch (Exception ex)
                                {
                                    _log.Error("RemoveArchiveObjectsOfSession", "Exception occured:", ex.Message);
                                }
                                try
                                {

                                    tempObj.Cam.MediaAgent.ErrorEvent -= tempObj.Camera_OnError;
                                    tempObj.Cam.MediaAgent.ServiceEvent -= tempObj.Camera_OnService;
                                }
                                catch (Exception ex)
                                {
                                    _log.Error("RemoveArchiveObjectsOfSession", "Exception occured:", ex.Message);
                                }
                                if (user != null && erg.Result == Error.OK)
                                    tempObj.Cam.Stop(user.Name, tempObj.UserID);

                                tempObj.Cam.Stop();
                                tempObj.Cam.Dispose();

                                _log.Debug("RemoveArchiveObjectsOfSession", "Archive Camera Object deleted.");

                                tempObj.Cam = null;
                            }
                            catch (Exception ex)
                            {
                                _log.Error("RemoveArchiveObjectsOfSession", "ErrorDisposing cam: " + ex);
                            }
                        }

                        //Dispose the objects
                        tempObj.Timer.Dispose();

                        _log.Debug("RemoveArchiveObjectsOfSession", "Archive Object Instance Counter: " + _archiveObjects.Count);
                    }
                    catch (Exception ex)
                    {
                        _log.Error("RemoveArchiveObjectsOfSession", "Exception occured:", ex.Message);
                    }

                    try
                    {
                        GC.Collect();
                    }
                    catch (Exception ex)
                    {
                        _log.Error("RemoveArchiveObjectsOfSession", "ErrorDisposing cam: " + ex);
                    }

                    RemoveArchiveObjectsOfSession(sessionID);
                }
            }
            catch (Exception ex)
            {
                _log.Error("RemoveArchiveObjectsOfSession", "Error at deleting archive cams for session ID " + sessionID + " " + ex.Message);
            }
        }

        /// <summary>
        /// Timer callback for archive camera objects. If the object still has a camera, it is
        /// removed from the map and the camera is closed as in RemoveArchiveObjectsOfSession. If
        /// Cam is already null, the entry is not removed here and only the timer is disposed. A
        /// full GC is forced whenever the key was found.
        /// </summary>
        private void ArchiveObjectRemover(object sender, ElapsedEventArgs e)
        {
            var test = sender as TimerWithID;
            if (test != null && _archiveObjects.ContainsKey(test.ID))
            {
                var obj = _archiveObjects[test.ID];
                if (obj != null)
                {
                    obj.Timer.Stop();

                    //If there is a mismatch of the images list the camera has already stopped. So only if it has not stopped it can be deleted again.
                    try
                    {
                        if (obj.Cam != null)
                        {
                            // Removal comes before the camera is closed, so a new request for this
                            // key opens a fresh camera instead of reusing one that is being
                            // stopped.
                            _archiveObjects.Remove(test.ID);

                            try
                            {
                                SolneDor.BusinessLogic.HeavyweightEntities.User user = null;
                                MethodResult<SolneDor.BusinessLogic.HeavyweightEntities.User> erg = null;
                                try
                                {
                                    erg = InstallationManager.GetInstance().GetInstallation(
                                        InstallationManager.GetInstance().GetInstallationIDs()[0]).
                                        EntityAgent.GetHeavyweightEntityByID<SolneDor.BusinessLogic.HeavyweightEntities.User>(obj.UserID);
                                    if (erg.Result == Error.OK)
                                    {
                                        user = erg.ReturnValue;
                                    }
                                }
                                catch (Exception ex)
                                {
                                    _log.Error("ArchiveObjectRemover", "Exception occured:", ex.Message);
                                }

                                try
                                {
                                    obj.Cam.MediaAgent.ErrorEvent -= obj.Camera_OnError;
                                    obj.Cam.MediaAgent.ServiceEvent -= obj.Camera_OnService;
                                }
                                catch (Exception ex)
                                {
                                    _log.Error("ArchiveObjectRemover", "Exception occured:", ex.Message);
                                }
                                if (user != null && erg.Result == Error.OK)
                                    obj.Cam.Stop(user.Name, obj.UserID);

                                obj.Cam.Stop();
                                obj.Cam.Dispose();

                                _log.Debug("ArchiveObjectRemover", "Archive Object Camera deleted.");

                                obj.Cam = null;
                            }
                            catch (Exception ex)
                            {
                                _log.Error("ArchiveObjectRemover", "ErrorDisposing cam: " + ex);
                            }
                        }
                        //Dispose the objects
                        obj.Timer.Dispose();

                        _log.Debug("ArchiveObjectRemover", "Archive Object Instance Counter: " + _archiveObjects.Count);
                    }
                    catch (Exception ex)
                    {
                        _log.Error("ArchiveObjectRemover", "Exception occured:", ex.Message);
                    }
                }

                try
                {
                    GC.Collect();
                }
                catch (Exception ex)
                {
                    _log.Error("ArchiveObjectRemover", "ErrorDisposing cam:" + ex);
                }
            }
        }



        #endregion


        #endregion
    }
}
