using SolneDor.Base;
using SolneDor.BusinessLogic;
using SolneDor.BusinessLogic.HeavyweightEntities;
using SolneDor.GatewayService;

namespace SolneDor.VersatileApplicationBase.GatewayService
{
    /// <summary>
    /// The camera images and camera controls of the gateway's sessions: live, archive and alarm images, the cached
    /// thumbnails, the JPEG streams, and PTZ and dewarping commands.
    /// </summary>
    public interface ICameraImageHandler
    {
        MediaFrame GetLiveImage(SessionContext context, long id, int imageWidth, bool timestampBelow = false);

        MediaFrame GetArchiveImage(SessionContext context, long id, int imageWidth, long timestamp, StepDirection direction = StepDirection.NONE, bool timestampBelow = false);

        MediaFrame GetAlarmImage(SessionContext context, long id);

        /// <summary>The camera's cached thumbnail as Base64 JPEG, empty when none is cached.</summary>
        string GetJpegImageFromCache(long entityID);

        LiveJPEGObject StartStreaming(long transcodingChannelID, long entityID, string sessionID);

        ArchiveJPEGObject StartArchiveStreaming(long transcodingChannelID, long entityID, string sessionID);

        Error SendDewarpingCommands(string sessionID, long cameraID, float panSpeed, float tiltSpeed, float zoomSpeed);

        Error SetPanTiltZoom(SessionContext context, long id, float panSpeed, float tiltSpeed, float zoomSpeed, Profile userProfile);

        Error SetDayNightIrisFocus(SessionContext context, long id, DNIFMode mode, DNIFCommand command, Profile userProfile);

        void RemoveLiveJpegObjectsOfSession(string sessionID);

        void RemoveArchiveJpegObjectsOfSession(string sessionID);

        void RemoveArchiveObjectsOfSession(string sessionID);
    }
}
