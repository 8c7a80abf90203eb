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
    public partial class Starter : IGatewayServiceLogic, GatewayServiceLogic
    {
        private static readonly Dictionary<string, SessionContext> NoSessions = new Dictionary<string, SessionContext>();

        private CameraImageHandler _imageHandler;
        private AlarmHandling _alarmHandling;
        private LPRHandling _lprHandling;
        private SessionHandling _sessionHandling;
        private JpegHandling _jpegHandling;
        private PTZHandling _ptzHandling;
        private VideoHandling _videoHandling;
        private ArchiveHandling _archiveHandling;
        private BookmarkHandling _bookmarkHandling;
        private EntityTreeHandling _entityTreeHandling;
        private GeoReferenceHandling _geoReferenceHandling;
        private LayerHandling _layerHandling;
        private MapInfoHandling _mapInfoHandling;
        private URLHandling _urlHandling;
        private VersionInfoHandling _versionInfoHandling;
        private VideoWallHandling _videoWallHandling;
        private WebPageHandling _webPageHandling;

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
            VideoHandler = _videoHandling = new VideoHandling(this);
            _archiveHandling = new ArchiveHandling(this);
            _bookmarkHandling = new BookmarkHandling(this);
            _entityTreeHandling = new EntityTreeHandling(this);
            _geoReferenceHandling = new GeoReferenceHandling(this);
            _layerHandling = new LayerHandling(this);
            _mapInfoHandling = new MapInfoHandling(this);
            _urlHandling = new URLHandling(this);
            _versionInfoHandling = new VersionInfoHandling(this);
            _videoWallHandling = new VideoWallHandling(this, installation);
            _webPageHandling = new WebPageHandling(this);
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

        /// <summary>
        /// The operation's result for the session's context; for an unknown session, or while the module is not
        /// logged in, the result type (or the given empty result) with that error.
        /// </summary>
        private T InSession<T>(string sessionID, Func<SessionContext, T> operation, Func<T> emptyResult = null)
        {
            var state = CheckSessionState(sessionID);
            if (state == ErrorCode.OK && ClientSessions.TryGetValue(sessionID, out var context))
            {
                return operation(context);
            }

            object refused = emptyResult != null ? emptyResult() : Activator.CreateInstance<T>();
            typeof(T).GetMethod(nameof(ErrorObject.SetError), new[] { typeof(ErrorCode) }).Invoke(refused, new object[] { state == ErrorCode.OK ? ErrorCode.GS_SESSION_NOT_EXISTING : state });
            return (T)refused;
        }

        /// <summary>The image for the session's camera, or none for an unknown session.</summary>
        private Stream ImageInSession(string sessionID, Func<SessionContext, Stream> operation) =>
            CheckSessionState(sessionID) == ErrorCode.OK && ClientSessions.TryGetValue(sessionID, out var context) ? operation(context) : null;

        public SessionLogon Connect(string userName, string password, int type) => _sessionHandling.Connect(userName, password, type);

        public SessionLogon Connect_Language(string userName, string password, int type, string language) =>
            _sessionHandling.Connect_Language(userName, password, type, language);

        public SessionLogon Connect_Custom_Timeout(string userName, string password, int type, int timeout) =>
            _sessionHandling.Connect_Custom_Timeout(userName, password, type, timeout);

        public SessionLogon Connect_Custom_Timeout_Language(string userName, string password, int type, int timeout, string language) =>
            _sessionHandling.Connect_Custom_Timeout_Language(userName, password, type, timeout, language);

        public bool Disconnect(string sessionID) =>
            CheckSessionState(sessionID) == ErrorCode.OK && ClientSessions.TryGetValue(sessionID, out var context) && _sessionHandling.Disconnect(context);

        public ErrorObject Change_Password(string sessionID, string oldPassword, string newPassword) =>
            InSession(sessionID, context => _sessionHandling.Change_Password(context, oldPassword, newPassword));

        public AlarmScenarios Request_Alarm_Scenario_List(string sessionID) => InSession(sessionID, _alarmHandling.Request_Alarm_Scenario_List);

        public TriggeredAlarms Search_Triggered_Alarms(string sessionID, long startTime, long endTime, int startPriority, int endPriority, List<long> alarmScenarioIDs) =>
            InSession(sessionID, context => _alarmHandling.Search_Triggered_Alarms(context, startTime, endTime, startPriority, endPriority, alarmScenarioIDs));

        public AlarmObject Request_Alarm(string sessionID) =>
            InSession(sessionID, _alarmHandling.Request_Alarm, () => new AlarmObject(-1, -1, default(TriggeredAlarmImpl), "", DateTime.Now, -1, false));

        public CallbackInfo Register_Callback_Event_Alarm(string sessionID, string host, int port, string url, bool https) =>
            InSession(sessionID, context => _alarmHandling.Register_Callback_Event_Alarm(context, host, port, url, https));

        public ErrorObject Trigger_Alarm(string sessionID, long alarmScenarioID) => InSession(sessionID, context => _alarmHandling.Trigger_Alarm(context, alarmScenarioID));

        public ErrorObject Confirm_Alarm(string sessionID, long alarmID) => InSession(sessionID, context => _alarmHandling.Confirm_Alarm(context, alarmID));

        public ErrorObject Refuse_Alarm(string sessionID, long alarmID) => InSession(sessionID, context => _alarmHandling.Refuse_Alarm(context, alarmID));

        public ErrorObject Confirm_Alarms(string sessionID, List<long> alarmIDs) => InSession(sessionID, context => _alarmHandling.Confirm_Alarms(context, alarmIDs));

        public ErrorObject Refuse_Alarms(string sessionID, List<long> alarmIDs) => InSession(sessionID, context => _alarmHandling.Refuse_Alarms(context, alarmIDs));

        public RTSPObject Request_Live_RTSP(string sessionID, long cameraID, string codec, int fps, int width, int height) =>
            InSession(sessionID, context => _videoHandling.Request_Live_RTSP(context, cameraID, codec, fps, width, height));

        public RTSPObject Request_Live_RTSP_With_Classification(string sessionID, long cameraID, string codec, int fps, int width, int height, int classificationID) =>
            InSession(sessionID, context => _videoHandling.Request_Live_RTSP_With_Classification(context, cameraID, codec, fps, width, height, classificationID));

        public RTSPObject Request_Archive_RTSP(string sessionID, long cameraID, long alarmID, long timestamp, string codec, int fps, int width, int height) =>
            InSession(sessionID, context => _videoHandling.Request_Archive_RTSP(context, cameraID, alarmID, timestamp, codec, fps, width, height));

        public RTSPObject Request_Fast_Archive_RTSP(string sessionID, long cameraID, long alarmID, long timestamp, long endTimestamp, string codec, int width, int height) =>
            InSession(sessionID, context => _videoHandling.Request_Fast_Archive_RTSP(context, cameraID, alarmID, timestamp, endTimestamp, codec, width, height));

        public ErrorObject Provide_RTSP_Stream(string sessionID, string deviceID, string host) =>
            InSession(sessionID, context => _videoHandling.Provide_RTSP_Stream(context, deviceID, host));

        /// <summary>The cameras the user may view whose devices and parents are enabled and without error, by name.</summary>
        private List<VideoSourceEntity> ViewableCameras(SessionContext context)
        {
            var ids = Installation.EntityAgent.GetLightweightEntitiesByType(EntityType.Camera)
                .Where(camera => CheckUserRights(context, camera.ID, RightType.View) && Installation.EntityAgent.IsEntityAndAllParentsEnabledAndWithoutError(camera.ID))
                .Select(camera => camera.ID).ToList();
            var cameras = ids.Count == 0 ? null : Installation.EntityAgent.GetHeavyweightEntitiesByID(ids, VmsTimeout.Default).ReturnValue;
            return (cameras ?? new List<HeavyweightEntity>()).OfType<VideoSourceEntity>().OrderBy(camera => camera.Name).ToList();
        }

        private static CameraEntityInfo CameraInfo(VideoSourceEntity camera, System.Globalization.CultureInfo culture)
        {
            var info = new CameraEntityInfo { EntityID = camera.ID, EntityName = camera.Name, CanPTZ = camera.PTZControlAvailable };
            info.SetError(ErrorCode.OK, culture);
            return info;
        }

        public Entities Request_Camera_List(string sessionID) => InSession(sessionID, context =>
        {
            var list = new Entities();
            list.Entity.AddRange(ViewableCameras(context).Select(camera => new EntityInfo(camera.Name, camera.ID, camera.PTZControlAvailable)));
            list.SetError(ErrorCode.OK, context.Culture);
            return list;
        });

        public CameraEntities Request_Detailed_Camera_List(string sessionID) => InSession(sessionID, context =>
        {
            var list = new CameraEntities();
            list.Entities.AddRange(ViewableCameras(context).Select(camera => CameraInfo(camera, context.Culture)));
            list.SetError(ErrorCode.OK, context.Culture);
            return list;
        });

        public CameraEntityInfo Request_Camera_Info(string sessionID, long cameraEntityID) => InSession(sessionID, context =>
        {
            var camera = Installation.EntityAgent.GetHeavyweightEntityByID<VideoSourceEntity>(cameraEntityID).ReturnValue;
            var refused = camera == null ? ErrorCode.EntityNameNotFound : CheckUserRights(context, cameraEntityID, RightType.View) ? ErrorCode.OK : ErrorCode.NotAuthorised;
            return refused == ErrorCode.OK ? CameraInfo(camera, context.Culture) : new CameraEntityInfo { ErrorCode = (int)refused };
        });

        /// <summary>The entities keep no geo position of a camera.</summary>
        public CameraGpsInfo Request_GPS_Info(string sessionID, long cameraEntityID) => InSession(sessionID, context =>
        {
            var info = new CameraGpsInfo();
            info.SetError(ErrorCode.FunctionUnsupported, context.Culture);
            return info;
        });

        /// <summary>The camera's stored tampering reference image as a JPEG, with its motion detection zones drawn on request.</summary>
        public ReferenceImageData Request_Reference_Image_Data(string sessionID, long cameraEntityID, bool showVmdZones) => InSession(sessionID, context =>
        {
            var data = new ReferenceImageData();
            var reference = CheckUserRights(context, cameraEntityID, RightType.ACCESS_ENTITY)
                ? new BlobEntityRelationManager(InstallationRepository).GetFirstImage(InstallationId, cameraEntityID, BlobEntityRelationType.ReferenceImage).ReturnValue
                : null;
            if (reference?.Item1 == null)
            {
                data.SetError(reference == null ? ErrorCode.NotAuthorised : ErrorCode.ObjectNotFound);
                return data;
            }

            new VmdZoneHandling(Installation.EntityAgent).ShowVmdZones(cameraEntityID, showVmdZones, reference.Item1);
            data.Image = new CameraReferenceImage();
            data.ImageToByteArray(reference.Item1);
            data.SetTimestamp(reference.Item2);
            data.SetError(ErrorCode.OK);
            return data;
        });

        public Entities Request_PTZ_Preset_List(string sessionID, long cameraEntityID) => InSession(sessionID, context => _ptzHandling.Request_PTZ_Preset_List(context, cameraEntityID));

        public Entities Request_Layer_List(string sessionID) => InSession(sessionID, _layerHandling.Request_Layer_List);

        public LayerInfo Request_Layer_Info(string sessionID, long layerEntityID) => InSession(sessionID, context => _layerHandling.Request_Layer_Info(context, layerEntityID));

        public WebPageEntities Request_WebPage_List(string sessionID) => InSession(sessionID, _webPageHandling.Request_WebPage_List);

        public WebPageEntityInfo Request_WebPage_Info(string sessionID, long webPageEntityID) =>
            InSession(sessionID, context => _webPageHandling.Request_WebPage_Info(context, webPageEntityID));

        public MapInfo Request_Map_Info(string sessionID, long mapEntityID) => InSession(sessionID, context => _mapInfoHandling.Request_Map_Info(mapEntityID, context));

        public ErrorObject Move_Camera_To_PTZ_Preset_Position(string sessionID, long presetPositionID, long cameraID) =>
            InSession(sessionID, context => _ptzHandling.Move_Camera_To_PTZ_Preset_Position(context, presetPositionID, cameraID));

        public ErrorObject Set_PTZ(string sessionID, long cameraID, PTZDirection ptzDirection, PTZZoom ptzZoom, PTZSpeed ptzSpeed) =>
            InSession(sessionID, context => _ptzHandling.Set_PTZ(context, cameraID, ptzDirection, ptzZoom, ptzSpeed));

        public ErrorObject Set_DayNight_Iris_Focus(string sessionID, long cameraID, DNIFMode mode, DNIFCommand command) =>
            InSession(sessionID, context => _ptzHandling.Set_DayNight_Iris_Focus(context, cameraID, mode, command));

        public ArchiveRanges Request_Archive_Ranges(string sessionID, long cameraEntityID) => InSession(sessionID, context => _archiveHandling.Request_Archive_Ranges(context, cameraEntityID));

        public CameraImage Request_Live_JPEG(string sessionID, long cameraEntityID, int imageWidth) =>
            InSession(sessionID, context => _jpegHandling.Request_Live_JPEG(context, cameraEntityID, imageWidth));

        public CameraImage Request_Live_JPEG_With_VMD_Zones(string sessionID, long cameraEntityID, int imageWidth) =>
            InSession(sessionID, context => _jpegHandling.Request_Live_JPEG_With_VMD_Zones(context, cameraEntityID, imageWidth));

        public CameraImage Request_Live_JPEG_With_Timestamp(string sessionID, long cameraEntityID, int imageWidth) =>
            InSession(sessionID, context => _jpegHandling.Request_Live_JPEG_With_Timestamp(context, cameraEntityID, imageWidth));

        public CameraJpegImage Prepare_Live_JPEG_Stream(string sessionID, long cameraEntityID, int imageWidth) =>
            InSession(sessionID, context => _jpegHandling.Prepare_Live_JPEG_Stream(context, cameraEntityID, imageWidth));

        public CameraJpegImage Prepare_Archive_JPEG_Stream(string sessionID, long cameraEntityID, long timestamp, int imageWidth) =>
            InSession(sessionID, context => _jpegHandling.Prepare_Archive_JPEG_Stream(context, cameraEntityID, timestamp, imageWidth));

        public CameraImage Request_Archive_JPEG(string sessionID, long cameraEntityID, int imageWidth, long timestamp) =>
            InSession(sessionID, context => _jpegHandling.Request_Archive_JPEG(context, cameraEntityID, imageWidth, timestamp));

        public CameraImage Request_Archive_JPEG_With_Timestamp(string sessionID, long cameraEntityID, int imageWidth, long timestamp) =>
            InSession(sessionID, context => _jpegHandling.Request_Archive_JPEG_With_Timestamp(context, cameraEntityID, imageWidth, timestamp));

        public CameraImage Request_Archive_JPEG_Stepwise(string sessionID, long cameraEntityID, int imageWidth, long timestamp, StepDirection direction) =>
            InSession(sessionID, context => _jpegHandling.Request_Archive_JPEG_Stepwise(context, cameraEntityID, imageWidth, timestamp, direction));

        public Stream Request_Bare_Live_JPEG(string sessionID, long cameraEntityID, int imageWidth) =>
            ImageInSession(sessionID, context => _jpegHandling.Request_Bare_Live_JPEG(context, cameraEntityID, imageWidth));

        public Stream Request_Bare_Archive_JPEG(string sessionID, long cameraEntityID, int imageWidth, long timestamp) =>
            ImageInSession(sessionID, context => _jpegHandling.Request_Bare_Archive_JPEG(context, cameraEntityID, imageWidth, timestamp));

        public Stream Request_Bare_Archive_JPEG_Stepwise(string sessionID, long cameraEntityID, int imageWidth, long timestamp, StepDirection direction) =>
            ImageInSession(sessionID, context => _jpegHandling.Request_Bare_Archive_JPEG_Stepwise(context, cameraEntityID, imageWidth, timestamp, direction));

        public StreamProfileInfo Request_Stream_Profile_Info(string sessionID, long cameraEntityID) =>
            InSession(sessionID, context => _videoHandling.Request_Stream_Profile_Info(context, cameraEntityID));

        public BookmarkEntities Request_Bookmark_List(string sessionID, long cameraEntityID, long startTimestamp, long stopTimestamp, string keywords) =>
            InSession(sessionID, context => _bookmarkHandling.Request_Bookmark_List(context, cameraEntityID, startTimestamp, stopTimestamp, keywords));

        public ErrorObject Set_Bookmark(string sessionID, long cameraEntityID, long bookmarkID, long timestamp, string name, string description) =>
            InSession(sessionID, context => _bookmarkHandling.Set_Bookmark(context, cameraEntityID, bookmarkID, timestamp, name, description));

        public ErrorObject Delete_Bookmark(string sessionID, long bookmarkID) => InSession(sessionID, context => _bookmarkHandling.Delete_Bookmark(context, bookmarkID));

        /// <summary>The action, start-alarm and end-alarm buttons the user may execute, with their icons as Base64 PNG.</summary>
        public ButtonEntities Request_Button_List(string sessionID) => InSession(sessionID, context =>
        {
            var list = new ButtonEntities();
            var buttons = Installation.EntityAgent.GetHeavyweightEntitiesByType<Button>(EntityType.Button);
            list.Entities.AddRange((buttons.ReturnValue ?? new List<Button>())
                .Where(button => button.ButtonType >= ButtonType.Action && button.ButtonType <= ButtonType.EndAlarm && CheckUserRights(context, button.ID, RightType.ExecuteEntityFunction))
                .Select(button => new ButtonEntityInfo(button.Name, button.ID, (ButtonEntityType)button.ButtonType, IconOf(button.MediaID))));
            list.SetError(buttons.Result.Code, context.Culture);
            return list;
        });

        private string IconOf(long mediaID)
        {
            try
            {
                using (var stream = new MemoryStream())
                {
                    SolneDor.ImageResources.ImageCacheManager.GetImage(InstallationId, mediaID, 64).Save(stream, System.Drawing.Imaging.ImageFormat.Png);
                    return GetMemoryAsBase64(stream);
                }
            }
            catch (Exception)
            {
                return string.Empty;
            }
        }

        /// <summary>Runs the button's action (its action, or the start or end of its alarm) as a button pressed in a client.</summary>
        public ErrorObject Start_Button_Action(string sessionID, long buttonEntityID) => InSession(sessionID, context =>
        {
            var button = Installation.EntityAgent.GetHeavyweightEntityByID<Button>(buttonEntityID).ReturnValue;
            var result = new ErrorObject();
            if (button == null || !CheckUserRights(context, buttonEntityID, RightType.ExecuteEntityFunction))
            {
                result.SetError(button == null ? ErrorCode.ObjectNotFound : ErrorCode.Noright_SearchExecuteEntityFunction, context.Culture);
                return result;
            }

            ButtonHelper.GetInstance().DoButtonAction(button);
            result.SetError(ErrorCode.OK, context.Culture);
            return result;
        });

        public ErrorObject Start_Alarm_Recording(string sessionID, long cameraEntityID) => InSession(sessionID, context => _videoHandling.Start_Alarm_Recording(context, cameraEntityID));

        public ErrorObject Stop_Alarm_Recording(string sessionID, long cameraEntityID) => InSession(sessionID, context => _videoHandling.Stop_Alarm_Recording(context, cameraEntityID));

        public ErrorObject Set_Metadata_Parameters(string sessionID, long cameraEntityID, bool showObjects, bool showClassifications, bool showRules, bool showCounters, bool showPaths) =>
            InSession(sessionID, context => _videoHandling.Set_Metadata_Parameters(context, cameraEntityID, showObjects, showClassifications, showRules, showPaths));

        public ErrorObject Set_Metadata_Parameters_For_VideoSession(string sessionID, string videoSessionID, bool showObjects, bool showClassifications, bool showRules,
            bool showCounters, bool showPaths) =>
            InSession(sessionID, context => _videoHandling.Set_Metadata_Parameters(context, videoSessionID, showObjects, showClassifications, showRules, showPaths));

        public ErrorObject Ping(string sessionID) => InSession(sessionID, _sessionHandling.Ping);

        public VersionInfo Request_Version_Info(string sessionID) => InSession(sessionID, _versionInfoHandling.Request_Version_Info);

        public ErrorObject Send_Single_Image_Event_Log(string sessionID, long entityID, long timestamp, string exportTarget) =>
            InSession(sessionID, context => _archiveHandling.Send_Single_Image_Event_Log(context, entityID, timestamp, exportTarget));

        public ErrorObject Change_Session_Language(string sessionID, string language) => InSession(sessionID, context => _sessionHandling.Change_Session_Language(context, language));

        public GeneralEntities Request_Entity_Tree(string sessionID) => InSession(sessionID, _entityTreeHandling.Request_Entity_Tree);

        public LPRMasterData Request_LPR_Master_Data_List(string sessionID, int index, int limit) =>
            InSession(sessionID, context => _lprHandling.Request_LPR_Master_Data_List(context, index, limit));

        public LPRMasterData Request_LPR_Master_Data(string sessionID, string lpText, int country) =>
            InSession(sessionID, context => _lprHandling.Request_LPR_Master_Data(context, lpText, country));

        public ErrorObject Delete_LPR_Master_Data(string sessionID, string lpText, int country, bool purge) =>
            InSession(sessionID, context => _lprHandling.Delete_LPR_Master_Data(context, lpText, country));

        public ErrorObject AddEdit_LPR_Master_Data(string sessionID, LPRMasterDataInfo masterData) =>
            InSession(sessionID, context => _lprHandling.AddEdit_LPR_Master_Data(context, masterData));

        public LPRGroups Request_LPR_Groups_List(string sessionID) => InSession(sessionID, _lprHandling.Request_LPR_Groups_List);

        public LPRLanes Request_LPR_Lanes_List(string sessionID) => InSession(sessionID, _lprHandling.Request_LPR_Lanes_List);

        public CallbackInfo Register_Callback_Changes_Master_Data(string sessionID, string host, int port, string url, bool https) =>
            InSession(sessionID, context => _lprHandling.Register_Callback_Changes_Master_Data(context, host, port, url, https));

        public CallbackInfo Register_Callback_Changes_VideowallLayer(string sessionID, string host, int port, string url, bool https) =>
            InSession(sessionID, context => _videoWallHandling.Register_Callback_Changes_VideowallLayer(context, host, port, url, https));

        public CallbackInfo Register_Callback_Recognition_Event_LPR(string sessionID, string host, int port, string url, bool https) =>
            InSession(sessionID, context => _lprHandling.Register_Callback_Recognition_Event_LPR(context, host, port, url, https));

        public CountingRules Request_Counting_Rules_List(string sessionID) => InSession(sessionID, _lprHandling.Request_Counting_Rules_List);

        public CountInfo Request_Number_Of_Counts(string sessionID, long channelID, long ruleID, long startTimestamp, long endTimestamp) =>
            InSession(sessionID, context => _lprHandling.Request_Number_Of_Counts(context, channelID, ruleID, startTimestamp, endTimestamp));

        public Stream Request_Client_URL(string host) => _urlHandling.Request_Client_URL(host);

        public Entities Request_Time_Ranges_List(string sessionID) => InSession(sessionID, _lprHandling.Request_Time_Ranges_List);

        public ErrorObject Send_Coordinates(string sessionID, double latitude, double longitude, double altitude, float direction) =>
            InSession(sessionID, context => _geoReferenceHandling.Send_Coordinates(context, latitude, longitude, altitude, direction));

        private ErrorObject Show(string sessionID, EntityType type, long entityID, int entityNumber, int clientDisplayNumber, long clientDisplayID, int tileNumber = -1,
            string borderColor = "", bool localTile = false) =>
            InSession(sessionID, context => _videoWallHandling.ShowEntity_OnVideowallDisplay(
                new ShowEntityOnVideowall(context, type, entityID, entityNumber, clientDisplayNumber, clientDisplayID, tileNumber, borderColor, localTile)));

        public ErrorObject ShowLayer_OnVideowallDisplay(string sessionID, long layerID, long videoWallDisplayID) => Show(sessionID, EntityType.GridLayer, layerID, -1, -1, videoWallDisplayID);

        public ErrorObject ShowCamera_OnVideowallDisplay(string sessionID, long cameraID, long videoWallDisplayID) => Show(sessionID, EntityType.Camera, cameraID, -1, -1, videoWallDisplayID);

        public ErrorObject ShowMap_OnVideowallDisplay(string sessionID, long mapID, long videoWallDisplayID) => Show(sessionID, EntityType.MapEntity, mapID, -1, -1, videoWallDisplayID);

        public ErrorObject ShowWebpage_OnVideowallDisplay(string sessionID, long webpageID, long videoWallDisplayID) => Show(sessionID, EntityType.WebPage, webpageID, -1, -1, videoWallDisplayID);

        public ErrorObject ShowLayer_OnVideowallDisplay_ByEntityNumber(string sessionID, int layerNumber, int clientDisplayNumber) =>
            Show(sessionID, EntityType.GridLayer, -1, layerNumber, clientDisplayNumber, -1);

        public ErrorObject ShowCamera_OnVideowallDisplay_ByEntityNumber(string sessionID, int cameraNumber, int clientDisplayNumber) =>
            Show(sessionID, EntityType.Camera, -1, cameraNumber, clientDisplayNumber, -1);

        public ErrorObject ShowMap_OnVideowallDisplay_ByEntityNumber(string sessionID, int mapNumber, int clientDisplayNumber) =>
            Show(sessionID, EntityType.MapEntity, -1, mapNumber, clientDisplayNumber, -1);

        public ErrorObject ShowPatrol_OnVideowallDisplay_ByEntityNumber(string sessionID, int patrolNumber, int clientDisplayNumber) =>
            Show(sessionID, EntityType.Patrol, -1, patrolNumber, clientDisplayNumber, -1);

        public ErrorObject ShowWebpage_OnVideowallDisplay_ByEntityNumber(string sessionID, int webpageNumber, int clientDisplayNumber) =>
            Show(sessionID, EntityType.WebPage, -1, webpageNumber, clientDisplayNumber, -1);

        public ErrorObject ShowCamera_OnVideowallDisplay_OnTile_ByEntityNumber(string sessionID, int cameraNumber, int tileNumber) =>
            Show(sessionID, EntityType.Camera, -1, cameraNumber, -1, -1, tileNumber);

        public ErrorObject ShowCamera_With_Border_Color_OnVideowallDisplay_OnTile_ByEntityNumber(string sessionID, int cameraNumber, int tileNumber, string borderColor) =>
            Show(sessionID, EntityType.Camera, -1, cameraNumber, -1, -1, tileNumber, borderColor);

        public ErrorObject ShowMap_OnVideowallDisplay_OnTile_ByEntityNumber(string sessionID, int mapNumber, int tileNumber) =>
            Show(sessionID, EntityType.MapEntity, -1, mapNumber, -1, -1, tileNumber);

        public ErrorObject ShowMap_With_Border_Color_OnVideowallDisplay_OnTile_ByEntityNumber(string sessionID, int mapNumber, int tileNumber, string borderColor) =>
            Show(sessionID, EntityType.MapEntity, -1, mapNumber, -1, -1, tileNumber, borderColor);

        public ErrorObject ShowWebpage_OnVideowallDisplay_OnTile_ByEntityNumber(string sessionID, int webpageNumber, int tileNumber) =>
            Show(sessionID, EntityType.WebPage, -1, webpageNumber, -1, -1, tileNumber);

        public ErrorObject ShowWebpage_With_Border_Color_OnVideowallDisplay_OnTile_ByEntityNumber(string sessionID, int webpageNumber, int tileNumber, string borderColor) =>
            Show(sessionID, EntityType.WebPage, -1, webpageNumber, -1, -1, tileNumber, borderColor);

        public ErrorObject ShowCamera_OnVideowallDisplay_OnLocalTile_ByEntityNumber(string sessionID, int cameraNumber, int clientDisplayNumber, int tileNumber) =>
            Show(sessionID, EntityType.Camera, -1, cameraNumber, clientDisplayNumber, -1, tileNumber, "", true);

        public ErrorObject ShowCamera_With_Border_Color_OnVideowallDisplay_OnLocalTile_ByEntityNumber(string sessionID, int cameraNumber, int clientDisplayNumber, int tileNumber,
            string borderColor) =>
            Show(sessionID, EntityType.Camera, -1, cameraNumber, clientDisplayNumber, -1, tileNumber, borderColor, true);

        public ErrorObject ShowMap_OnVideowallDisplay_OnLocalTile_ByEntityNumber(string sessionID, int mapNumber, int clientDisplayNumber, int tileNumber) =>
            Show(sessionID, EntityType.MapEntity, -1, mapNumber, clientDisplayNumber, -1, tileNumber, "", true);

        public ErrorObject ShowMap_With_Border_Color_OnVideowallDisplay_OnLocalTile_ByEntityNumber(string sessionID, int mapNumber, int clientDisplayNumber, int tileNumber,
            string borderColor) =>
            Show(sessionID, EntityType.MapEntity, -1, mapNumber, clientDisplayNumber, -1, tileNumber, borderColor, true);

        public ErrorObject ShowPatrol_OnVideowallDisplay_OnLocalTile_ByEntityNumber(string sessionID, int patrolNumber, int clientDisplayNumber, int tileNumber) =>
            Show(sessionID, EntityType.Patrol, -1, patrolNumber, clientDisplayNumber, -1, tileNumber, "", true);

        public ErrorObject ShowPatrol_With_Border_Color_OnVideowallDisplay_OnLocalTile_ByEntityNumber(string sessionID, int patrolNumber, int clientDisplayNumber, int tileNumber,
            string borderColor) =>
            Show(sessionID, EntityType.Patrol, -1, patrolNumber, clientDisplayNumber, -1, tileNumber, borderColor, true);

        public ErrorObject ShowWebpage_OnVideowallDisplay_OnLocalTile_ByEntityNumber(string sessionID, int webpageNumber, int clientDisplayNumber, int tileNumber) =>
            Show(sessionID, EntityType.WebPage, -1, webpageNumber, clientDisplayNumber, -1, tileNumber, "", true);

        public ErrorObject ShowWebpage_With_Border_Color_OnVideowallDisplay_OnLocalTile_ByEntityNumber(string sessionID, int webpageNumber, int clientDisplayNumber, int tileNumber,
            string borderColor) =>
            Show(sessionID, EntityType.WebPage, -1, webpageNumber, clientDisplayNumber, -1, tileNumber, borderColor, true);

        public ErrorObject ShowAlarm_OnVideowallDisplays_ByEntityNumber(string sessionID, long alarmScenarioID, long alarmEventID, List<int> clientDisplayNumbers) =>
            InSession(sessionID, context => _videoWallHandling.ShowAlarm_OnVideowallDisplays_ByEntityNumber(context, alarmScenarioID, alarmEventID, clientDisplayNumbers));

        public EntityNumbersInfo Request_EntityNumber_List(string sessionID) => InSession(sessionID, _videoWallHandling.Request_EntityNumber_List);

        public Entities Request_VideowallDisplay_List(string sessionID) => InSession(sessionID, _videoWallHandling.Request_VideowallDisplay_List);

        public VideoWallLayerInfo Request_Layer_FromVideowallDisplay(string sessionID, long videoWallDisplayID) =>
            InSession(sessionID, context => _videoWallHandling.Request_Layer_FromVideowallDisplay(context, videoWallDisplayID));

        public VideoWallLayerInfo Request_Layer_FromVideowallDisplay_ByEntityNumber(string sessionID, int clientDisplayNumber) =>
            InSession(sessionID, context => _videoWallHandling.Request_Layer_FromVideowallDisplay_ByEntityNumber(context, clientDisplayNumber));

        public ArchiveComment Comment_Necessary_For_Archive(string sessionID) => InSession(sessionID, _archiveHandling.Comment_Necessary_For_Archive);

        public ErrorObject Send_Comment_For_Archive(string sessionID, string comment) => InSession(sessionID, context => _archiveHandling.Send_Comment_For_Archive(context, comment));

        /// <summary>The external addresses of the installation's web API modules.</summary>
        public WebApiInformationList Request_WebAPI_Address(string sessionID) => InSession(sessionID, context =>
        {
            var list = new WebApiInformationList();
            var webApis = Installation.EntityAgent.GetHeavyweightEntitiesByType<RuntimeWebApi>(EntityType.RuntimeWebApi);
            list.WebApiList.AddRange((webApis.ReturnValue ?? new List<RuntimeWebApi>())
                .Select(webApi => new WebApiInformation { WebApiId = webApi.ID, WebApiName = webApi.Name, ExternalAccessUrl = webApi.ExternalAccessUrl }));
            list.SetError(webApis.Result.Code, context.Culture);
            return list;
        });
    }
}
