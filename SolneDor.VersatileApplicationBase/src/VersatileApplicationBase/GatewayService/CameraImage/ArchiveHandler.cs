/*
 * Serves archived camera images to sessions and starts JPEG archive streaming objects, keeping
 * both kinds in repositories that expire them by timer. GetArchiveImage looks up or creates an
 * ArchiveObject for each entity and session pair, then hands it to ArchiveImageHandler, which
 * restarts the object's timer on every request. When that timer fires,
 * OnArchiveObjectRemoveTimeElapsed removes the object and the repository disposes it.
 * StartArchiveStreaming builds a JPEG object with its own socket, a background connection thread
 * and a removal timer. Cleanup by session or of everything goes through the repositories'
 * RemoveSession and RemoveAll.
 */
using System.Net.Sockets;
using System.Threading;
using System;
using System.Timers;
using SolneDor.BusinessLogic;
using SolneDor.BusinessLogic.HeavyweightEntities;
using SolneDor.GatewayService;
using SolneDor.Base;
using SolneDor.GatewayService.Helper;

namespace SolneDor.VersatileApplicationBase.GatewayService.CameraImage
{
    internal class ArchiveHandler
    {
        /// <summary>
        /// Passed in through the constructor; it stores archive objects by their timer ID, and its
        /// remove methods dispose what they remove.
        /// </summary>
        private readonly ArchiveObjectRepository _archiveObjectRepository;
        private readonly ILogger _log = LoggerFactory.GetLogger(typeof(ArchiveHandler));
        /// <summary>
        /// Lifetime of a JPEG streaming object after StartArchiveStreaming; its timer has AutoReset
        /// off, so the object is removed once, 10 s after start.
        /// </summary>
        private readonly TimeSpan _archiveJpegObjectRemoveTimerInterval = TimeSpan.FromSeconds(10);
        /// <summary>
        /// Idle time before an archive object is removed; ArchiveImageHandler restarts the timer on
        /// each image request, so the 30 s count from the last request.
        /// </summary>
        private readonly TimeSpan _archiveObjectRemoveTimerInterval = TimeSpan.FromSeconds(30);
        private readonly JpegObjectRepository<ArchiveJPEGObject> _archiveJpegObjectRepository = new JpegObjectRepository<ArchiveJPEGObject>();
        private readonly ArchiveObjectFactory _archiveObjectFactory;
        private readonly ArchiveImageHandler _archiveImageHandler = new ArchiveImageHandler();
        internal ArchiveHandler(ArchiveObjectRepository archiveObjectRepository, ArchiveObjectFactory archiveObjectFactory)
        {
            _archiveObjectRepository = archiveObjectRepository;
            _archiveObjectFactory = archiveObjectFactory;
        }

        /// <summary>
        /// Timer callback for JPEG streaming objects: the elapsed timer carries the ID used to
        /// remove the object, and a sender that is not a TimerWithID is ignored.
        /// </summary>
        private void ArchiveJpegObjectRemover(object sender, ElapsedEventArgs e)
        {
            var timer = sender as TimerWithID;
            if (timer != null)
            {
                _archiveJpegObjectRepository.Remove(timer.ID);
            }
        }

        public void RemoveArchiveJpegObjectsOfSession(string sessionID)
        {
            _archiveJpegObjectRepository.RemoveSession(sessionID);
        }

        /// <summary>
        /// Returns null and creates nothing when transcodingChannelID is zero or negative.
        /// Otherwise the object gets a new socket, a started background thread running its Run
        /// method, a repository entry and a one-shot removal timer.
        /// </summary>
        public ArchiveJPEGObject StartArchiveStreaming(long transcodingChannelID, long entityID, string sessionID)
        {
            ArchiveJPEGObject result = null;
            //JPEG archive streaming object
            string uniqueID = Guid.NewGuid().ToString().ToLowerInvariant().Replace("-", string.Empty);

            ArchiveJPEGObject archiveJPEGObject = new ArchiveJPEGObject();
            archiveJPEGObject.EntityIdOfChannel = transcodingChannelID;
            archiveJPEGObject.ID = entityID;
            archiveJPEGObject.SessionID = sessionID;

            if (transcodingChannelID > 0)
            {
                // The channel entity is looked up in the first installation that
                // InstallationManager reports.
                var archiveChannelresult =
                    InstallationManager.GetInstance()
                        .GetInstallation(InstallationManager.GetInstance().GetInstallationIDs()[0])
                        .EntityAgent.GetHeavyweightEntityByID
                        <TransCodingGatewayChannelSolneDorEntity>(transcodingChannelID);

                // Only a successful lookup whose entity type is the SolneDor transcoding gateway
                // channel type, or a subtype of it, subscribes the object to heavyweight events.
                if ((archiveChannelresult != null) && (archiveChannelresult.Result == Error.OK) &&
                    (InstallationManager.GetInstance().GetInstallation(InstallationManager.GetInstance().GetInstallationIDs()[0])
                        .IsEqualOrSubtypeOf(EntityType.ChannelTranscodingGatewaySolneDor,
                            archiveChannelresult.ReturnValue.Type)))
                {
                    archiveJPEGObject.ChannelEntity = archiveChannelresult.ReturnValue;
                    //this gets a force stop event when it is switched into some "modes"
                    if (archiveJPEGObject.ChannelEntity != null)
                    {
                        InstallationManager.GetInstance().HeavyweightEventReceived +=
                            archiveJPEGObject.RTSPHandler_HeavyweightEventReceived;
                    }
                }

                // Blocking TCP socket. Linger is off, so Close returns without waiting for queued
                // data, and NoDelay turns off Nagle buffering.
                archiveJPEGObject.Socket = new Socket(AddressFamily.InterNetwork, SocketType.Stream,
                    ProtocolType.Tcp) {Blocking = true};
                archiveJPEGObject.Socket.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.Linger,
                    new LingerOption(false, 0));
                archiveJPEGObject.Socket.NoDelay = true;
                archiveJPEGObject.Socket.DontFragment = true;

                if (archiveChannelresult != null)
                {
                    archiveJPEGObject.ChannelEntity = archiveChannelresult.ReturnValue;
                }

                // The thread is marked as background below, so it does not keep the process alive
                // at shutdown.
                archiveJPEGObject.ConnectionThread = new Thread(archiveJPEGObject.Run)
                {
                    Name = "Connection thread for image with unique ID " + uniqueID
                };

                if (archiveJPEGObject.ConnectionThread != null)
                {
                    archiveJPEGObject.ConnectionThread.IsBackground = true;
                    archiveJPEGObject.ConnectionThread.Start();
                }


                archiveJPEGObject.UniqueID = uniqueID;
                _archiveJpegObjectRepository.Add(archiveJPEGObject);
                archiveJPEGObject.Timer.Elapsed += ArchiveJpegObjectRemover;
                // AutoReset false makes the timer fire only once, so each JPEG object is removed a
                // single time.
                archiveJPEGObject.Timer.AutoReset = false;
                archiveJPEGObject.Timer.Interval = _archiveJpegObjectRemoveTimerInterval.TotalMilliseconds;
                archiveJPEGObject.Timer.Start();
                archiveJPEGObject.Timer.ID = uniqueID;
                result = archiveJPEGObject;
            }
            return result;
        }

        /// <summary>
        /// Archive objects are keyed by entity ID followed by session ID; for example, entity 42
        /// and session "abc" give "42abc", so each session gets its own camera object per entity.
        /// If the factory returns null, nothing is stored and the null is passed on. Any exception
        /// is logged and answered with a Cameras_NoCameraRetrieved frame.
        /// </summary>
        public MediaFrame GetArchiveImage(SessionContext context, long entityID, int imageWidth, long timestamp,
            StepDirection direction, bool timestampBelow)
        {
            try
            {
                string key = entityID + context.SessionID;
                ArchiveObject archiveObject;
                if (!_archiveObjectRepository.TryGet(key, out archiveObject))
                {
                    archiveObject = _archiveObjectFactory.Create(context, entityID, key);
                    if (archiveObject != null) AddArchiveObject(archiveObject);
                }

                return _archiveImageHandler.GetArchiveImage(archiveObject, imageWidth, timestamp, direction, timestampBelow);
            }
            catch (Exception e)
            {
                _log.Error("GetArchiveImage", "Exception occured: " + e.Message);
            }
            return new MediaFrame(Error.Cameras_NoCameraRetrieved);
        }

        /// <summary>
        /// The repository stores the object under its timer's ID. That same ID is what
        /// OnArchiveObjectRemoveTimeElapsed later removes.
        /// </summary>
        private void AddArchiveObject(ArchiveObject liveObject)
        {
            _archiveObjectRepository.Add(liveObject);
            liveObject.Timer.Elapsed += OnArchiveObjectRemoveTimeElapsed;
            liveObject.Timer.Interval = _archiveObjectRemoveTimerInterval.TotalMilliseconds;
            liveObject.Timer.Start();
        }

        private void OnArchiveObjectRemoveTimeElapsed(object sender, ElapsedEventArgs e)
        {
            var timer = sender as TimerWithID;
            if (timer != null)
            {
                _archiveObjectRepository.Remove(timer.ID);
            }
        }

        /// <summary>
        /// Removes and disposes every archive object whose key contains the session ID.
        /// </summary>
        public void RemoveArchiveObjectsOfSession(string sessionID)
        {
            _archiveObjectRepository.RemoveSession(sessionID);
        }

        /// <summary>
        /// Disposes and drops every archive object and every JPEG streaming object, whatever their
        /// session.
        /// </summary>
        public void CleanImageHandler()
        {
            _archiveObjectRepository.RemoveAll();
            _archiveJpegObjectRepository.RemoveAll();
        }
    }
}
