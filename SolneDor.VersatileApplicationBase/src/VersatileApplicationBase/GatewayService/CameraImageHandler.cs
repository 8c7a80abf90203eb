using System;
using SolneDor.Base;
using SolneDor.BusinessLogic;
using SolneDor.BusinessLogic.HeavyweightEntities;
using SolneDor.BusinessLogic.JwtToken;
using SolneDor.GatewayService;
using SolneDor.VersatileApplicationBase.GatewayService.CameraImage;

namespace SolneDor.VersatileApplicationBase.GatewayService
{
    /// <summary>
    /// The gateway's camera images: live images and camera control through the live handler, archive images through
    /// the archive handler (both share the sessions' camera connections), and the thumbnail cache of all cameras that
    /// the web client shows.
    /// </summary>
    internal class CameraImageHandler : ICameraImageHandler, IDisposable
    {
        private readonly LiveHandler _liveHandler;
        private readonly ArchiveHandler _archiveHandler;
        private readonly ImageCache _imageCache;

        internal CameraImageHandler(IInstallationFacade installation, Func<IToken> getToken)
        {
            var liveObjectDisposer = new LiveObjectDisposer();
            var liveObjects = new LiveObjectRepository(liveObjectDisposer);
            _liveHandler = new LiveHandler(liveObjects);
            _archiveHandler = new ArchiveHandler(new ArchiveObjectRepository(new ArchiveObjectDisposer()), new ArchiveObjectFactory(InstallationManager.GetInstance()));
            _imageCache = new ImageCache(getToken, new LightweightEntityByTypeRepository(EntityType.Camera, installation.EntityAgent), liveObjects,
                new LiveObjectFactory(InstallationManager.GetInstance()), liveObjectDisposer);
            _imageCache.Start();
        }

        public MediaFrame GetLiveImage(SessionContext context, long id, int imageWidth, bool timestampBelow = false) =>
            _liveHandler.GetLiveImage(context, id, imageWidth, timestampBelow);

        public MediaFrame GetArchiveImage(SessionContext context, long id, int imageWidth, long timestamp, StepDirection direction = StepDirection.NONE, bool timestampBelow = false) =>
            _archiveHandler.GetArchiveImage(context, id, imageWidth, timestamp, direction, timestampBelow);

        /// <summary>The alarm's thumbnail: the camera's live image, 240 pixels wide.</summary>
        public MediaFrame GetAlarmImage(SessionContext context, long id) => _liveHandler.GetLiveImage(context, id, 240);

        public string GetJpegImageFromCache(long entityID) =>
            _imageCache.TryGet(entityID, out var frame) && frame.FrameData is byte[] data ? Convert.ToBase64String(data) : string.Empty;

        public LiveJPEGObject StartStreaming(long transcodingChannelID, long entityID, string sessionID) =>
            _liveHandler.StartStreaming(transcodingChannelID, entityID, sessionID);

        public ArchiveJPEGObject StartArchiveStreaming(long transcodingChannelID, long entityID, string sessionID) =>
            _archiveHandler.StartArchiveStreaming(transcodingChannelID, entityID, sessionID);

        public Error SendDewarpingCommands(string sessionID, long cameraID, float panSpeed, float tiltSpeed, float zoomSpeed) =>
            _liveHandler.SendDewarpingCommands(sessionID, cameraID, panSpeed, tiltSpeed, zoomSpeed);

        public Error SetPanTiltZoom(SessionContext context, long id, float panSpeed, float tiltSpeed, float zoomSpeed, Profile userProfile) =>
            _liveHandler.SetPanTiltZoom(context, id, panSpeed, tiltSpeed, zoomSpeed, userProfile);

        public Error SetDayNightIrisFocus(SessionContext context, long id, DNIFMode mode, DNIFCommand command, Profile userProfile) =>
            _liveHandler.SetDayNightIrisFocus(context, id, mode, command, userProfile);

        public void RemoveLiveJpegObjectsOfSession(string sessionID) => _liveHandler.RemoveLiveJpegObjectsOfSession(sessionID);

        public void RemoveArchiveJpegObjectsOfSession(string sessionID) => _archiveHandler.RemoveArchiveJpegObjectsOfSession(sessionID);

        public void RemoveArchiveObjectsOfSession(string sessionID) => _archiveHandler.RemoveArchiveObjectsOfSession(sessionID);

        public void Dispose()
        {
            _imageCache.Dispose();
            _liveHandler.CleanImageHandler();
            _archiveHandler.CleanImageHandler();
        }
    }
}
