using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.ServiceModel;
using System.Text;
using System.Threading;
using SolneDor.Base;
using SolneDor.BusinessLogic;
using SolneDor.BusinessLogic.HeavyweightEntities;
using SolneDor.BusinessLogic.HeavyweightEvents;
using SolneDor.BusinessLogic.JwtToken;
using SolneDor.VersatileApplicationBase.GatewayService;
using OlderTranscoding = SolneDor.GatewayService.Helper.TranscodingHandling;
using NewerTranscoding = SolneDor.VersatileApplicationBase.GatewayService.Helper.TranscodingHandling;

namespace SolneDor.GatewayService
{
    /// <summary>
    /// What the gateway's handlers use of the service: its addresses, the open sessions and alarms, the users' rights,
    /// the archive and the transcoding channels that stream a camera to a client. The handlers are made once the
    /// module is logged in to its installation.
    /// </summary>
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.Single, ConcurrencyMode = ConcurrencyMode.Multiple)]
    public partial class Starter : IGatewayServiceLogic
    {
        private static readonly Dictionary<string, SessionContext> NoSessions = new Dictionary<string, SessionContext>();

        private CameraImageHandler _imageHandler;
        private AlarmHandling _alarmHandling;
        private LPRHandling _lprHandling;
        private SessionHandling _sessionHandling;
        private JpegHandling _jpegHandling;
        private PTZHandling _ptzHandling;

        /// <summary>Creates the live stream that the RTSP proxy hands to a mobile camera's viewer.</summary>
        internal IVideoHandling VideoHandler { get; private set; }

        public Guid InstallationID => InstallationId;

        public long ServiceID => ID;

        public string SoapIP => GatewayConfig.SoapIP;

        public string ModulIP => VaConfig.ModulIP;

        public int RtspPort => GatewayConfig.RtspPort;

        public object AlarmEventsHashTableLock { get; } = new object();

        public Dictionary<long, AlarmObject> AlarmEvents { get; } = new Dictionary<long, AlarmObject>();

        /// <summary>True while the module is logged in to the core.</summary>
        public bool ConnectedToSolneDorServices { get; private set; }

        public Dictionary<string, SessionContext> ClientSessions => _sessionHandling?.ClientSessions ?? NoSessions;

        private IInstallationFacade Installation => InstallationRepository.GetInstallationFacade(InstallationId);

        protected override void OnInstallationIdChanged()
        {
            var installation = Installation;
            _imageHandler?.Dispose();
            _imageHandler = new CameraImageHandler(installation, () => installation.AuthAgent.CurrentUserToken);
            _alarmHandling = new AlarmHandling(this, _imageHandler, installation);
            _lprHandling = new LPRHandling(this);
            _sessionHandling = new SessionHandling(this, _alarmHandling, _imageHandler, _lprHandling);
            _jpegHandling = new JpegHandling(this, _imageHandler);
            _ptzHandling = new PTZHandling(this, _imageHandler);
            ConnectedToSolneDorServices = true;
        }

        protected override void ConnectionStateChanged(bool wasDisconnected)
        {
            ConnectedToSolneDorServices = !wasDisconnected;
        }

        protected override void ChangeSubscribedEventTypes(List<long> subscribedTypes)
        {
            subscribedTypes.Add((long)EventType.AlarmTriggered);
            subscribedTypes.Add((long)EventType.AlarmConfirmed);
        }

        /// <summary>A triggered alarm is kept for the sessions that may see it; a confirmed one is dropped.</summary>
        protected override void OnHeavyweightEventReceived(HeavyweightEvent args)
        {
            base.OnHeavyweightEventReceived(args);
            if (IsShuttingDown || _alarmHandling == null)
            {
                return;
            }

            if (args is AlarmTriggered)
            {
                new Thread(_alarmHandling.AlarmWorkerThreadFunction) { Name = "Alarm worker thread", IsBackground = true }.Start(args);
            }
            else if (args is AlarmConfirmed)
            {
                new Thread(_alarmHandling.AlarmConfirmedThreadFunction) { Name = "Alarm confirmed thread", IsBackground = true }.Start(args);
            }
        }

        public ErrorCode CheckSessionState(string sessionID)
        {
            if (!ConnectedToSolneDorServices)
            {
                return ErrorCode.ConnectionFail;
            }

            if (sessionID == null || !ClientSessions.TryGetValue(sessionID, out var context))
            {
                return ErrorCode.GS_SESSION_NOT_EXISTING;
            }

            context.RefreshSession();
            return ErrorCode.OK;
        }

        /// <summary>The MD5 of the text (UTF-8) as lower-case hex.</summary>
        public string GetMd5Sum(string str)
        {
            using (var md5 = MD5.Create())
            {
                return string.Concat(md5.ComputeHash(Encoding.UTF8.GetBytes(str)).Select(b => b.ToString("x2")));
            }
        }

        public string GetMemoryAsBase64(MemoryStream stream) => Convert.ToBase64String(stream.ToArray());

        public bool CheckUserRights(SessionContext sessionContext, long entityID, params RightType[] types) =>
            CheckUserRights(sessionContext.GetUserID(), entityID, types);

        public bool CheckUserRights(long userID, long entityID, params RightType[] types) =>
            Installation?.AuthAgent?.IsUserAuthorizedForAny(userID, entityID, types) ?? false;

        /// <summary>Whether a recording of the camera holds the time stamp.</summary>
        public bool CheckIfArchiveExists(LightweightEntity videoEntity, long timestamp, IToken token)
        {
            using (var mediaSource = new MediaSourceAgent(InstallationId, videoEntity.ID))
            {
                return mediaSource.UpdateRanges() == Error.OK
                       && mediaSource.GetCumulatedRanges().Any(range => range.Start <= timestamp && timestamp <= range.Stop);
            }
        }

        public Error FindTranscodingGatewayAndCongfigureIt(long cameraID, StreamMode mode, int width, int height, int fps, string codec, long userID,
            bool webclientType, out long transcodingChannelID) =>
            FindTranscodingGatewayAndCongfigureIt(cameraID, mode, -1, -1, -1, width, height, fps, codec, userID, false, webclientType, out transcodingChannelID);

        public Error FindTranscodingGatewayAndCongfigureIt(long cameraID, StreamMode mode, long alarmID, long timestamp, int width, int height, int fps,
            string codec, long userID, bool webclientType, out long transcodingChannelID) =>
            FindTranscodingGatewayAndCongfigureIt(cameraID, mode, alarmID, timestamp, -1, width, height, fps, codec, userID, false, webclientType, out transcodingChannelID);

        public Error FindTranscodingGatewayAndCongfigureIt(long cameraID, StreamMode mode, long alarmID, long timestamp, long endTimestamp, int width,
            int height, int fps, string codec, long userID, bool fast, bool webclientType, out long transcodingChannelID)
        {
            var settings = new TranscodingChannelSettings
            {
                CameraID = cameraID, Mode = mode, AlarmID = alarmID, Timestamp = timestamp, EndTimestamp = endTimestamp, Width = width,
                Height = height, FPS = fps, Codec = codec, Fast = fast, WebclientType = webclientType
            };
            var result = ConfigureTranscodingChannel(settings, userID, null);
            transcodingChannelID = result.ReturnValue;
            return result.Result;
        }

        public MethodResult<long> FindTranscodingChannelAndConfigureIt(TranscodingChannelSettings settings, SessionContext context) =>
            ConfigureTranscodingChannel(settings, context.GetUserID(), context.Token);

        /// <summary>
        /// Allocates a free channel of the first transcoding module that has one, and sets it to stream the camera
        /// with the settings to the client: through the module's address for the web client, else through the SOAP
        /// address, and the gateway's RTSP port.
        /// </summary>
        private MethodResult<long> ConfigureTranscodingChannel(TranscodingChannelSettings settings, long userID, IToken token)
        {
            var installation = Installation;
            var gateways = installation.EntityAgent.GetHeavyweightEntitiesByType<RuntimeTranscondingGateway>(EntityType.RuntimeTranscondingGateway);
            if (gateways.Result != Error.OK)
            {
                return new MethodResult<long>(gateways.Result);
            }

            var error = new Error(ErrorCode.Server_InternalError);
            foreach (var gateway in gateways.ReturnValue)
            {
                var allocated = NewerTranscoding.AllocateFreeChannel(installation, gateway, new RuntimeTranscodingAgent(installation, gateway.ID), ID, token);
                if (allocated.Result != Error.OK)
                {
                    error = allocated.Result;
                    continue;
                }

                var channel = allocated.ReturnValue;
                OlderTranscoding.SetStreamCodec(settings.Codec, settings.WebclientType, ref channel);
                OlderTranscoding.SetInternalParameters(userID, channel, settings.Mode, ID);
                OlderTranscoding.SetExternalParameters(settings.WebclientType, channel, ModulIP, SoapIP, RtspPort);
                OlderTranscoding.SetSizeAndAlarm(settings.Width, settings.Height, channel, settings.AlarmID);
                channel.CameraID = settings.CameraID;
                channel.CameraFPS = settings.FPS <= 0 ? 2000 : settings.FPS * 1000;
                channel.FastAsPossible = settings.Fast;
                channel.ArchiveTimestamp = settings.Timestamp;
                channel.ArchiveEndTimestamp = settings.EndTimestamp;
                error = installation.EntityAgent.SetEntity(channel, VmsTimeout.Default);
                return error == Error.OK ? new MethodResult<long>(channel.ID) : new MethodResult<long>(error);
            }

            return new MethodResult<long>(error);
        }
    }
}
