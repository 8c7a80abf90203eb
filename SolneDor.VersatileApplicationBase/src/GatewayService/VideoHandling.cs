/*
 * Serves video requests from gateway client sessions: live, archive and fast archive RTSP URLs,
 * user-provided mobile camera streams, manual alarm recording start and stop, metadata overlay
 * settings, and the list of classification-capable stream profiles. Stream requests validate the
 * camera through the entity agent and the session's rights, build TranscodingChannelSettings and
 * obtain a channel from GatewayServiceLogic. CreateRTSPUrl and SetRtspUrl then register a random
 * video session id with the RTSP proxy and embed it in the returned URL. Archive requests may
 * first take their timestamp from a known alarm, and must pass session and camera time
 * restrictions and an archive existence check. The entity agent, clock and restriction provider
 * fields are shared by all methods, and GatewayServiceLogic.Proxy must be running for any URL to
 * be issued. Most public methods report failures as error codes in result objects and turn
 * exceptions into error results.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SolneDor.Base;
using SolneDor.BusinessLogic;
using SolneDor.BusinessLogic.HeavyweightEntities;
using SolneDor.BusinessLogic.HeavyweightEvents;
using SolneDor.VersatileApplicationBase.GatewayService;
using SolneDor.VersatileApplicationBase.GatewayService.Helper;
using ClientAlarmRecording = SolneDor.BusinessLogic.HeavyweightEvents.ClientAlarmRecording;
using SolneDor.Media.GridObjects;

namespace SolneDor.GatewayService
{
    /// <inheritdoc cref="IVideoHandling" />
    internal class VideoHandling : Handling, IVideoHandling
    {
        /// <summary>
        /// Source of all lightweight and heavyweight entity lookups, enabled and error chain
        /// checks, entity writes and action triggers; both constructors read it from Installation.
        /// </summary>
        private readonly IEntityAgent _entityAgent;
        /// <summary>
        /// Supplies the current time for archive age checks, the mobile stream hash seed and
        /// recording event timestamps; the second constructor lets the caller provide it.
        /// </summary>
        private readonly ITimeService _timeService;
        /// <summary>
        /// Handed to ArchiveTimeRestrictionCheckFactory.Create for every archive request, together
        /// with the clock and the camera.
        /// </summary>
        private readonly IRestrictionProvider _restrictionProvider;

        /// <summary>
        /// This handler provides all methods concerning video and related informations like 
        /// the management of the transcodings channels.
        /// </summary>
        /// <param name="gatewayServiceLogic">interface to the SolneDor SDK and provides methods with corresponding logic</param>
        public VideoHandling(IGatewayServiceLogic gatewayServiceLogic) : base(gatewayServiceLogic)
        {
            // Default wiring: the entity agent comes from the installation, the clock is
            // DefaultTimeService, and restrictions come from the installation's auth agent.
            _entityAgent = Installation.EntityAgent;
            _timeService = new DefaultTimeService();
            _restrictionProvider = new UserRestrictionProvider(Installation.AuthAgent);
        }

        /// <summary>
        /// Lets the caller supply the installation facade, clock and restriction provider; the
        /// entity agent is still read from Installation after the base constructor has run.
        /// </summary>
        public VideoHandling(IGatewayServiceLogic gatewayServiceLogic, IInstallationFacade installationFacade, ITimeService timeService, IRestrictionProvider restrictionProvider) : base(gatewayServiceLogic, installationFacade)
        {
            _entityAgent = Installation.EntityAgent;
            _timeService = timeService;
            _restrictionProvider = restrictionProvider;
        }

        /// <summary>
        /// Entry point for statically exposed URLs. A camera whose heavyweight entity has
        /// StaticURLExposure false gets error -1 and no URL; otherwise it follows the same path as
        /// Request_Live_RTSP. A failed lookup maps to INTERNAL_ERROR with a null culture.
        /// </summary>
        public RTSPObject Create_Live_RTSP(SessionContext context, long cameraID, string codec, int fps, int width, int height)
        {
            var cameraResult = _entityAgent.GetHeavyweightEntityByID<VideoSourceEntity>(cameraID);
            if (cameraResult.Result != Error.OK)
            {
                return new RTSPObject((ErrorCode)MessageTable.INTERNAL_ERROR.Number, null);
            }

            if (!cameraResult.ReturnValue.StaticURLExposure)
            {
                return new RTSPObject { ErrorCode = -1 };
            }
            return Request_Live_RTSP(context, cameraID, codec, fps, width, height);
        }

        /// <summary>
        /// Plain live request; RequestLiveRTSP's default classification of -1 skips the
        /// classification check.
        /// </summary>
        public RTSPObject Request_Live_RTSP(SessionContext context, long cameraID, string codec, int fps, int width, int height)
        {
            return RequestLiveRTSP(context, cameraID, codec, fps, width, height);
        }
        
        /// <summary>
        /// Same as Request_Live_RTSP, but the classification id must also appear in one of the
        /// camera's video profiles before a channel is sought.
        /// </summary>
        public RTSPObject Request_Live_RTSP_With_Classification(SessionContext context, long cameraID, string codec, int fps, int width, int height, int classificationId)
        {
            return RequestLiveRTSP(context, cameraID, codec, fps, width, height, classificationId);
        }

        /// <summary>
        /// Shared live path: validate camera access, optionally validate the classification, then
        /// build live settings and get the URL from CreateRTSPUrl. Any exception is logged and
        /// becomes INTERNAL_ERROR in the session's culture.
        /// </summary>
        private RTSPObject RequestLiveRTSP(SessionContext context, long cameraID, string codec, int fps, int width, int height, int classificationId = -1)
        {
            try
            {
                var error = ValidateCameraAccess(context, cameraID);
                // The classification check runs only when access already passed and a
                // classification was given, so the default -1 avoids the extra heavyweight lookup.
                if (error == ErrorCode.OK && classificationId != -1)
                {
                    error = ValidateClassificationId(cameraID, classificationId);
                }
                if (error != ErrorCode.OK)
                {
                    return new RTSPObject(error, context.Culture);
                }
                else
                {
                    // The classification id is carried in the settings even when it is -1;
                    // CreateRTSPUrl adds WebclientType before the channel search.
                    var settings = new TranscodingChannelSettings()
                    {
                        CameraID = cameraID,
                        Codec = codec,
                        FPS = fps,
                        Width = width,
                        Height = height,
                        Mode = StreamMode.Live,
                        ClassificationID = classificationId
                    };
                    
                    var rtspObject = CreateRTSPUrl(settings, context);

                    Log.Info(nameof(RequestLiveRTSP), $" Sending live RTSP URL {rtspObject.RtspURL} to session with session ID: {context} for camera {cameraID}");
                    return rtspObject;
                }
            }
            catch (Exception ex)
            {
                Log.Error(nameof(RequestLiveRTSP), " Exception occurred: " + ex.Message);
                return new RTSPObject((ErrorCode)MessageTable.INTERNAL_ERROR.Number, context.Culture);
            }
        }

        /// <summary>
        /// Loads the camera's heavyweight entity and searches the base standard profile plus all
        /// additional profiles for one whose Classifications contain the id. Example: base {1,2},
        /// extra profile {5}: id 5 returns OK, id 3 returns -33014. A failed lookup returns the
        /// lookup's own error code.
        /// </summary>
        private ErrorCode ValidateClassificationId(long cameraID, int classificationId)
        {
            var cameraResult = _entityAgent.GetHeavyweightEntityByID<VideoSourceEntity>(cameraID);
            if (cameraResult.Result != Error.OK)
            {
                return cameraResult.Result.Code;
            }

            var videoSource = cameraResult.ReturnValue;
            // BaseProfileStandard goes first so that a single search covers it together with
            // VideoProfiles.
            var profiles = new List<VideoProfile> { videoSource.BaseProfileStandard };
            profiles.AddRange(videoSource.VideoProfiles);
            if (profiles.FirstOrDefault(profile => profile.Classifications.Contains(classificationId)) != null)
            {
                return ErrorCode.OK;
            }

            return (ErrorCode)(-33014);
        }

        /// <summary>
        /// Checks run in this order: the camera exists, the user has the Watch right, the camera
        /// and all parents are enabled, and the camera and all parents are without error. The first
        /// failing check decides the code, so a disabled camera reports -33598 even if it also has
        /// errors.
        /// </summary>
        private ErrorCode ValidateCameraAccess(SessionContext context, long cameraID)
        {
            var videoCamera = _entityAgent.GetLightweightEntity(cameraID);

            if (videoCamera == null)
            {
                return (ErrorCode)MessageTable.WRONG_ID.Number;
            }

            Log.Info(nameof(ValidateCameraAccess), $" Session with session ID: {context} requesting live URL for camera '{videoCamera.Name}' ({cameraID}).");

            if (!GatewayServiceLogic.CheckUserRights(context, videoCamera.ID, RightType.Watch))
            {
                Log.Info(nameof(ValidateCameraAccess), $" Session with session ID: {context} doesn't have the rights for watching the live stream of {cameraID}.");
                return (ErrorCode)MessageTable.RIGHTS_NOT_ALLOWED.Number;
            }

            if (!_entityAgent.IsEntityAndAllParentsEnabled(videoCamera.ID))
            {
                return (ErrorCode)(-33598);
            }
            if (!_entityAgent.IsEntityAndAllParentsWithoutError(videoCamera.ID))
            {
                // When some entity in the chain has an error, the camera's InheritedStatus is cast
                // to an error code and returned.
                return (ErrorCode)videoCamera.InheritedStatus;
            }

            return ErrorCode.OK;
        }
        /// <summary>
        /// Marks the settings as web client or not, asks GatewayServiceLogic for a configured
        /// transcoding channel, and on success needs the RTSP proxy to register a session. Both a
        /// missing channel and a missing proxy return NO_FREE_ENCODER; only the log line differs.
        /// </summary>
        private RTSPObject CreateRTSPUrl(TranscodingChannelSettings settings, SessionContext context)
        {
            bool isWebClient = context.Type == CLIENTTYPE.Webclient;
            // Stored on the settings before they are handed to
            // FindTranscodingChannelAndConfigureIt.
            settings.WebclientType = isWebClient;

            var transcodingChannelResult = GatewayServiceLogic.FindTranscodingChannelAndConfigureIt(settings, context);
            if (transcodingChannelResult.Result != Error.OK)
            {
                //No transcoding channel or transcoding engine free
                Log.Warn(nameof(CreateRTSPUrl), " No free transcoding channels or TranscodingEngine not running to serve session " + context);
                return new RTSPObject((ErrorCode)MessageTable.NO_FREE_ENCODER.Number, context.Culture);
            }

            //Trancoding channel found and engaged which can encode the camera
            if (GatewayServiceLogic.Proxy != null)
            {
                //Proxy running
                return SetRtspUrl(isWebClient, context, transcodingChannelResult.ReturnValue);
            }
            else
            {
                //Proxy not running
                Log.Warn(nameof(CreateRTSPUrl), " RTSP proxy isn't running to serve '" + context + "', please check RTSP port configuration.");
                return new RTSPObject((ErrorCode)MessageTable.NO_FREE_ENCODER.Number, context.Culture);
            }
        }

        /// <summary>
        /// Creates a fresh video session id and registers it with the proxy against the transcoding
        /// channel id (as a string) and the client session id. It then builds a URL that carries
        /// this id as the videosession query value and also returns it as VideoSessionID.
        /// </summary>
        private RTSPObject SetRtspUrl(bool isWebClient, SessionContext context, long transcodingChannelID)
        {
            // The Guid text is lowercased and its four dashes removed, leaving 32 hex characters
            // that fit into a query string unescaped.
            string videoSessionID = Guid.NewGuid().ToString().ToLowerInvariant().Replace("-", string.Empty);
            GatewayServiceLogic.Proxy.AddVideoSessionID(videoSessionID, transcodingChannelID.ToString(), context.SessionID);

            var rtspObject = new RTSPObject((ErrorCode)MessageTable.OK.Number, context.Culture) { VideoSessionID = videoSessionID };
            // Web clients get ModulIP as host and other clients get SoapIP; port, path and query
            // are the same.
            if (isWebClient) //Webclient only allows TCP
            {
                rtspObject.RtspURL = string.Format("rtsp://{0}:{1}/video?videosession={2}", GatewayServiceLogic.ModulIP, GatewayServiceLogic.RtspPort, videoSessionID);
            }
            else //XClient and ActiveX allow UDP, TCP and Multicast
            {
                rtspObject.RtspURL = string.Format("rtsp://{0}:{1}/video?videosession={2}", GatewayServiceLogic.SoapIP, GatewayServiceLogic.RtspPort, videoSessionID);
            }
            return rtspObject;
        }

        /// <summary>
        /// Archive playback. If alarmID names a known alarm, that alarm's timestamp replaces the
        /// given one; an unknown id keeps the caller's value. Then come the camera lookup, rights
        /// and time restrictions, the archive existence check, and finally channel and URL.
        /// Exceptions give ErrorCode -1 with no culture.
        /// </summary>
        public RTSPObject Request_Archive_RTSP(SessionContext context, long cameraID, long alarmID, long timestamp, string codec, int fps, int width, int height)
        {
            try
            {
                // The dictionary lookup happens before the lock; only reading the alarm's
                // timestamp runs under AlarmEventsHashTableLock.
                if (GatewayServiceLogic.AlarmEvents.TryGetValue(alarmID, out var alarmObject))
                {
                    lock (GatewayServiceLogic.AlarmEventsHashTableLock)
                    {
                        try
                        {
                            // If this throws, the error is logged and the caller's timestamp stays
                            // in use.
                            timestamp = alarmObject.GetAlarmTimestamp();
                        }
                        catch (Exception ex)
                        {
                            Log.Error(nameof(Request_Archive_RTSP), " Not really an error at this point. Exception occurred at trying to access alarm list: " + ex.Message);
                        }
                    }
                }
                var videoCamera = _entityAgent.GetLightweightEntity(cameraID);
                if (videoCamera == null)
                {
                    return new RTSPObject((ErrorCode)MessageTable.WRONG_ID.Number, context.Culture);
                }


                Log.Info(nameof(Request_Archive_RTSP), $" Session with session ID: {context.SessionID} requesting archive URL for camera '{videoCamera.Name}' ({cameraID}).");

                // Access is refused if the user lacks PlayArchiveMedia, if the timestamp is older
                // than the session's archive window, or if the camera's restriction check rejects
                // the token at that time. Short-circuit evaluation means each later check runs
                // only when the earlier ones passed.
                if (!GatewayServiceLogic.CheckUserRights(context, videoCamera.ID, RightType.PlayArchiveMedia) || 
                    IsArchiveTimeRestricted(context, timestamp) ||
                    !new ArchiveTimeRestrictionCheckFactory(_entityAgent)
                        .Create(_timeService, _restrictionProvider, videoCamera)
                        .IsAllowed(context.Token, timestamp))
                {
                    Log.Info(nameof(Request_Archive_RTSP), $" Session with session ID: {context.SessionID} doesn't have the rights for watching the archive stream of {cameraID}.");
                    return new RTSPObject((ErrorCode)MessageTable.RIGHTS_NOT_ALLOWED.Number, context.Culture);
                }


                //Do not allow tanscoding of an archive if no archive exists.
                //Needed to prevent "sclice lost" messages causing server traffic on the NVR.
                if (!GatewayServiceLogic.CheckIfArchiveExists(videoCamera, timestamp, context.Token))
                {
                    // Returned before any transcoding channel is engaged.
                    return new RTSPObject((ErrorCode)MessageTable.NO_ARCHIVE.Number, context.Culture);
                }
                // Archive settings have no ClassificationID or Fast; the alarm id and timestamp
                // select the playback position.
                var settings = new TranscodingChannelSettings
                {
                    CameraID = cameraID,
                    Mode = StreamMode.Archive,
                    AlarmID = alarmID,
                    Timestamp = timestamp,
                    Width = width,
                    Height = height,
                    FPS = fps,
                    Codec = codec
                };
                var rtspObject = CreateRTSPUrl(settings, context);

                // Success is logged only for error code zero; error objects from CreateRTSPUrl are
                // passed back unchanged.
                if (rtspObject.ErrorCode == 0)
                {
                    Log.Info(nameof(Request_Archive_RTSP), $" Sending archive RTSP URL {rtspObject.RtspURL} to session with session ID: {context.SessionID} for camera {cameraID}");
                }
                return rtspObject;
            }
            catch (Exception ex)
            {
                Log.Error(nameof(Request_Archive_RTSP), " Exception occurred: " + ex.Message);
                return new RTSPObject { ErrorCode = -1 };
            }
        }

        /// <summary>
        /// Session-level archive age limit. A limit of zero or less means unlimited; otherwise now
        /// minus the timestamp, both in TimeConversion's long form, must not exceed it. Example:
        /// limit 100 and now 1000: timestamp 950 gives 50, allowed; 850 gives 150, restricted.
        /// </summary>
        private bool IsArchiveTimeRestricted(SessionContext context, long timestamp)
        {
            var restrictedArchiveTime = context.GetRestrictedArchiveTime();
            
            if (restrictedArchiveTime <= 0)
                return false;
            
            var now = TimeConversion.DateTimeToLong(_timeService.Now);
            
            // An age equal to the limit is still allowed; only strictly older timestamps are
            // restricted.
            return now - timestamp > restrictedArchiveTime;
        }
        
        /// <summary>
        /// Fast archive variant with the same alarm timestamp override and checks as
        /// Request_Archive_RTSP. It adds an end timestamp, sets Fast, and uses a fixed FPS of 666
        /// instead of a caller value. Exceptions here return INTERNAL_ERROR rather than -1.
        /// </summary>
        public RTSPObject Request_Fast_Archive_RTSP(SessionContext context, long cameraID, long alarmID,
            long timestamp, long endTimestamp, string codec, int width, int height)
        {
            try
            {
                if (GatewayServiceLogic.AlarmEvents.TryGetValue(alarmID, out var alarmObject))
                {
                    lock (GatewayServiceLogic.AlarmEventsHashTableLock)
                    {
                        try
                        {
                            timestamp = alarmObject.GetAlarmTimestamp();
                        }
                        catch (Exception ex)
                        {
                            Log.Error(nameof(Request_Fast_Archive_RTSP), " Not really an error at this point. Exception occurred at trying to access alarm list: " + ex.Message);
                        }
                    }
                }
                var videoCamera = _entityAgent.GetLightweightEntity(cameraID);
                if (videoCamera == null)
                {
                    return new RTSPObject((ErrorCode)MessageTable.WRONG_ID.Number, context.Culture);
                }

                // Rights are collected into one flag that the session window and the camera
                // restriction check can each clear; the camera check runs only while the flag is
                // still true.
                bool hasRights = GatewayServiceLogic.CheckUserRights(context, videoCamera.ID, RightType.PlayArchiveMedia);

                Log.Info(nameof(Request_Fast_Archive_RTSP), $" Session with session ID: {context} requesting archive URL for camera '{videoCamera.Name}' ({cameraID}).");

                var now = TimeConversion.DateTimeToLong(_timeService.Now);
                // Same rule as IsArchiveTimeRestricted written inline; GetRestrictedArchiveTime is
                // read twice.
                if (context.GetRestrictedArchiveTime() > 0 && now - timestamp > context.GetRestrictedArchiveTime())
                {
                    hasRights = false;
                }

                if (hasRights && !new ArchiveTimeRestrictionCheckFactory(_entityAgent)
                        .Create(_timeService, _restrictionProvider, videoCamera)
                        .IsAllowed(context.Token, timestamp))
                {
                    hasRights = false;
                }

                if (!hasRights)
                {
                    Log.Info(nameof(Request_Fast_Archive_RTSP), $" Session with session ID: {context.SessionID} doesn't have the rights for watching the archive stream of {cameraID}.");
                    return new RTSPObject((ErrorCode)MessageTable.RIGHTS_NOT_ALLOWED.Number, context.Culture);
                }

                //Do not allow tanscoding of an archive if no archive exists.
                //Needed to prevent "sclice lost" messages causing server traffic on the NVR.
                if (!GatewayServiceLogic.CheckIfArchiveExists(videoCamera, timestamp, context.Token))
                {
                    return new RTSPObject((ErrorCode)MessageTable.NO_ARCHIVE.Number, context.Culture);
                }

                // EndTimestamp and Fast are set only in this variant, and FPS is a constant rather
                // than a parameter.
                var settings = new TranscodingChannelSettings
                {
                    CameraID = cameraID,
                    Mode = StreamMode.Archive,
                    AlarmID = alarmID,
                    Timestamp = timestamp,
                    EndTimestamp = endTimestamp,
                    Width = width,
                    Height = height,
                    FPS = 666,
                    Codec = codec,
                    Fast = true
                };
                var rtspObject = CreateRTSPUrl(settings, context);

                if (rtspObject.ErrorCode == (int)MessageTable.OK.Number)
                {
                    Log.Info(nameof(Request_Fast_Archive_RTSP), $" Sending archive RTSP URL {rtspObject.RtspURL} to session with session ID: {context.SessionID} for camera {cameraID}");
                }
                return rtspObject;
            }
            catch (Exception ex)
            {
                Log.Error(nameof(Request_Fast_Archive_RTSP), " Exception occurred: " + ex.Message);
                return new RTSPObject((ErrorCode)MessageTable.INTERNAL_ERROR.Number, null);
            }
        }

        /// <summary>
        /// Registers a user-provided mobile camera stream. It finds the VideoSource_Mobile_Cam
        /// entity whose MobileCamUID equals deviceID and replaces any stream that camera already
        /// has online. It then registers the device with the proxy under a hash, stores the
        /// resulting URL on the media source and marks the camera online in status entity 1060. The
        /// result is OK only if that final status write succeeds; otherwise the ErrorObject keeps
        /// its default state.
        /// </summary>
        public ErrorObject Provide_RTSP_Stream(SessionContext context, string deviceID, string host)
        {
            try
            {
                var camsResult = _entityAgent.GetHeavyweightEntitiesByType<VideoSourceEntity>(EntityType.VideoSource_Mobile_Cam); //We want the (dummy) entity VideoSourceEntity for user given streams. Not the actual type "3" VideoSource.
                VideoSourceEntity providedVideoCam = null;
                // A failed or empty query, or no matching device, leaves providedVideoCam null and
                // returns WRONG_ID; a match whose chain is disabled or faulty returns -33598 at
                // once.
                if (camsResult != null && camsResult.Result == Error.OK && camsResult.ReturnValue.Count > 0)
                {
                    // If several entities share the device id, the first one in the result list is
                    // used.
                    var cam = camsResult.ReturnValue.FirstOrDefault(ent => ent.MobileCamUID.Equals(deviceID));
                    if (cam != null)
                    {
                        if (!_entityAgent.IsEntityAndAllParentsEnabledAndWithoutError(cam.ID))
                        {
                            return new ErrorObject((ErrorCode)(-33598), context.Culture);
                        }
                        providedVideoCam = cam;
                    }
                }
                if (providedVideoCam == null)
                {
                    return new ErrorObject((ErrorCode)MessageTable.WRONG_ID.Number, context.Culture);
                }
                else
                {
                    var msa = new MediaSourceAgent(Installation.InstallationID, providedVideoCam.ID);
                    // The status entity is fetched by the fixed id 1060; a null result or null
                    // value skips the replacement step.
                    var mobileCamStatusEntityResult = _entityAgent.GetHeavyweightEntityByID<MobileCamStatusEntity>(1060);
                    var mobileCamStatusEntity = mobileCamStatusEntityResult?.ReturnValue;
                    // A camera already online is marked offline and saved, its stored RTSP info is
                    // removed, and any proxy handlers for its device id are closed before the new
                    // stream is registered.
                    if (mobileCamStatusEntity != null && mobileCamStatusEntity.IsOnline(providedVideoCam.ID))
                    {
                        //If this entity is already streaming, stop it and write this new one in its place.
                        mobileCamStatusEntity.SetStatus(false, providedVideoCam.ID);
                        _entityAgent.SetEntity(mobileCamStatusEntity);
                        msa.RemoveRTSPInfo(providedVideoCam.ID);
                        //The following is needed because we cannot assume that Gateway lets go of the old streams right away.
                        GatewayServiceLogic.Proxy?.CloseRTSPHandlersForUniqueID(providedVideoCam.MobileCamUID);
                    }

                    // The proxy is checked after the old stream was torn down, so a missing proxy
                    // leaves the camera offline and returns NO_FREE_ENCODER.
                    if (GatewayServiceLogic.Proxy == null)
                    {
                        Log.Warn(nameof(Provide_RTSP_Stream), " RTSP proxy isn't running to serve '" + context.SessionID + "', please check RTSP port configuration.");
                        return new ErrorObject((ErrorCode)MessageTable.NO_FREE_ENCODER.Number, context.Culture);
                    }
                    else
                    {
                        // The hash input is the user id, camera id and current file time
                        // concatenated as text, so repeated calls give different hashes.
                        var videoURLhash = GatewayServiceLogic.GetMd5Sum(context.GetUserID() + providedVideoCam.ID.ToString() + _timeService.Now.ToFileTime());
                        GatewayServiceLogic.Proxy.AddMobileCam(new MobileCamInfo(host, deviceID, videoURLhash, context.SessionID));

                        // This URL uses SoapIP and the videoprovided query key, unlike live and
                        // archive URLs, which use videosession.
                        var url = string.Format("rtsp://{0}:{1}/video?videoprovided={2}", GatewayServiceLogic.SoapIP, GatewayServiceLogic.RtspPort, videoURLhash);
                        msa.SetRTSPInfo(providedVideoCam.ID, url);

                        var rtspObject = new ErrorObject();

                        // The status is set to online on the result's ReturnValue and saved; only
                        // a successful save sets OK on the returned object.
                        if (mobileCamStatusEntityResult != null)
                        {
                            var mcse = mobileCamStatusEntityResult.ReturnValue;
                            mcse.SetStatus(true, providedVideoCam.ID);
                            if (_entityAgent.SetEntity(mcse) == Error.OK)
                            {
                                rtspObject.SetError((ErrorCode)MessageTable.OK.Number, context.Culture);
                            }
                        }
                        return rtspObject;
                    }
                    
                }
            }
            catch (Exception ex)
            {
                Log.Error(nameof(Provide_RTSP_Stream), " Exception occurred: " + ex.Message);
                return new ErrorObject((ErrorCode)MessageTable.INTERNAL_ERROR.Number, null);
            }

        }


        /// <summary>
        /// Starts manual alarm recording. It checks that the camera exists and that the user has
        /// both the Watch right and manual record permission, then loads the camera as a tree one
        /// level deep. The first child of type 9903 is triggered, and if the trigger succeeds a
        /// ClientAlarmRecording event with StartedRecording true is announced. The trigger's code
        /// becomes the result.
        /// </summary>
        public ErrorObject Start_Alarm_Recording(SessionContext context, long cameraEntityID)
        {
            try
            {
                var camera = _entityAgent.GetLightweightEntity(cameraEntityID);

                if (camera == null)
                {
                    return new ErrorObject((ErrorCode)MessageTable.WRONG_ID.Number, context.Culture);
                }

                Log.Info(nameof(Start_Alarm_Recording), $" Session with session ID: {context.SessionID} requesting start of alarm recording for camera '{camera.Name}' ({cameraEntityID}).");

                if (!HasRightToManuallyRecord(context, camera))
                {
                    Log.Info(nameof(Start_Alarm_Recording), $" Session with session ID: {context.SessionID} doesn't have the rights for starting alarm recording of {cameraEntityID}.");
                    return new ErrorObject((ErrorCode)MessageTable.RIGHTS_NOT_ALLOWED.Number, context.Culture);
                }

                // A tree lookup error returns WRONG_ID; only the direct Children of the returned
                // root are scanned.
                var camTreeResult = _entityAgent.GetHeavyweightEntitiesAsTree(camera.ID, new List<int>(9903), 1);

                if (camTreeResult.Result != Error.OK)
                {
                    return new ErrorObject((ErrorCode)MessageTable.WRONG_ID.Number, context.Culture);
                }

                var error = new ErrorObject();
                // Only the first child of the wanted type is triggered and the loop then breaks;
                // with no such child the ErrorObject keeps its default state.
                foreach (var entity in camTreeResult.ReturnValue.Children)
                {
                    if ((long)entity.Type == 9903)
                    {

                        var e = _entityAgent.TriggerAction(entity.ID, context.Token);
                        if (e == Error.OK)
                        {
                            var installationId = Installation.InstallationID;
                            // The event id is taken from the entity agent's NextId.
                            var id = _entityAgent.NextId;
                            var entityId = entity.ID;
                            var userId = context.GetUserID();
                            var aduser = context.GetUserName();
                            var timestamp = _timeService.Now;
                            var request = new ClientAlarmRecording(id, entityId, userId, timestamp)
                            {
                                ActiveDirectoryUser = aduser,
                                InstallationID = installationId,
                                StartedRecording = true
                            };
                            Installation.EventAgent.Announce(request);
                        }
                        // The trigger's code is recorded whether it succeeded or failed; the event
                        // is announced only on success.
                        error.SetError(e.Code, context.Culture);
                        break;
                    }
                }
                // The success line is logged only for code zero; the same object is returned
                // either way.
                if (error.ErrorCode == 0)
                {
                    Log.Info(nameof(Start_Alarm_Recording), " Starting alarm recording for session with session ID: " + context.SessionID + " and camera " + cameraEntityID);
                }
                return error;
            }
            catch (Exception ex)
            {
                Log.Error(nameof(Start_Alarm_Recording), " Exception occurred: " + ex.Message);
                return new ErrorObject((ErrorCode)MessageTable.INTERNAL_ERROR.Number, null);
            }
        }

        /// <summary>
        /// Mirror of Start_Alarm_Recording: it triggers the first child of type 9904 and announces
        /// the event with StartedRecording false.
        /// </summary>
        public ErrorObject Stop_Alarm_Recording(SessionContext context, long cameraEntityID)
        {
            try
            {
                var camera = _entityAgent.GetLightweightEntity(cameraEntityID);

                if (camera == null)
                {
                    return new ErrorObject((ErrorCode)MessageTable.WRONG_ID.Number, context.Culture);
                }

                Log.Info(nameof(Stop_Alarm_Recording), $" Session with session ID: {context.SessionID} requesting stop of alarm recording for camera '{camera.Name}' ({cameraEntityID}).");

                if (!HasRightToManuallyRecord(context, camera))
                {
                    Log.Info(nameof(Stop_Alarm_Recording), $" Session with session ID: {context.SessionID} doesn't have the rights for stopping alarm recording of {cameraEntityID}.");
                    return new ErrorObject((ErrorCode)MessageTable.RIGHTS_NOT_ALLOWED.Number, context.Culture);
                }

                var camTreeResult = _entityAgent.GetHeavyweightEntitiesAsTree(camera.ID, new List<int>(9903), 1);

                if (camTreeResult.Result != Error.OK)
                {
                    return new ErrorObject((ErrorCode)MessageTable.WRONG_ID.Number, context.Culture);
                }

                var error = new ErrorObject();
                foreach (var entity in camTreeResult.ReturnValue.Children)
                {
                    if ((long)entity.Type == 9904)
                    {
                        var e = _entityAgent.TriggerAction(entity.ID, context.Token);
                        if (e == Error.OK)
                        {
                            var id = _entityAgent.NextId;
                            var entityId = entity.ID;
                            var userId = context.GetUserID();
                            var aduser = context.GetUserName();
                            var timestamp = _timeService.Now;
                            var request = new ClientAlarmRecording(id, entityId, userId, timestamp)
                            {
                                ActiveDirectoryUser = aduser,
                                InstallationID = Installation.InstallationID,
                                StartedRecording = false
                            };
                            Installation.EventAgent.Announce(request);
                        }
                        error.SetError(e.Code, context.Culture);
                        break;
                    }
                }
                if (error.ErrorCode == 0)
                {
                    Log.Info(nameof(Stop_Alarm_Recording), " Stopping alarm recording for session with session ID: " + context.SessionID + " and camera " + cameraEntityID);
                }
                return error;
            }
            catch (Exception ex)
            {
                Log.Error(nameof(Stop_Alarm_Recording), " Exception occurred: " + ex.Message);
                return new ErrorObject((ErrorCode)MessageTable.INTERNAL_ERROR.Number, null);
            }
        }

        /// <summary>
        /// Needs both the Watch right on the camera and the user's manual record permission from
        /// the auth agent; the permission is asked only if the right holds.
        /// </summary>
        private bool HasRightToManuallyRecord(SessionContext context, LightweightEntity videoEntity)
        {
            return GatewayServiceLogic.CheckUserRights(context, videoEntity.ID, RightType.Watch)
                   && Installation.AuthAgent.CanManuallyRecord(context.GetUserID());
        }

        /// <summary>
        /// Forwards overlay flags for one camera in this client session to the proxy and wraps the
        /// proxy's message number as the result. A missing proxy or any proxy failure throws and is
        /// caught as INTERNAL_ERROR.
        /// </summary>
        public ErrorObject Set_Metadata_Parameters(SessionContext context, long cameraID, bool showObjects, bool showClassifications, bool showRules, bool showPaths)
        {
            try
            {
                return new ErrorObject((ErrorCode)GatewayServiceLogic.Proxy.SendMetaDataParameters(context.SessionID, cameraID, showObjects, showClassifications, showRules, showPaths).Number, context.Culture);
            }
            catch (Exception ex)
            {
                Log.Error(nameof(Set_Metadata_Parameters), " Exception occurred: " + ex.Message);
                return new ErrorObject((ErrorCode)MessageTable.INTERNAL_ERROR.Number, null);
            }
        }

        /// <summary>
        /// Overload that addresses one video session id, such as RTSPObject.VideoSessionID from a
        /// live or archive request, instead of a camera id.
        /// </summary>
        public ErrorObject Set_Metadata_Parameters(SessionContext clientSession, string videoSessionId, bool showObjects, bool showClassifications, bool showRules, bool showPaths)
        {
            try
            {
                return new ErrorObject((ErrorCode)GatewayServiceLogic.Proxy.SendMetaDataParameters(clientSession.SessionID, videoSessionId, showObjects, showClassifications, showRules, showPaths).Number, clientSession.Culture);
            }
            catch (Exception ex)
            {
                Log.Error(nameof(Set_Metadata_Parameters), " Exception occurred: " + ex.Message);
                return new ErrorObject((ErrorCode)MessageTable.INTERNAL_ERROR.Number, null);
            }
        }

        /// <summary>
        /// Lists the profiles usable for classification streams. The Watch right is checked first,
        /// then the heavyweight camera is loaded. The base standard profile is listed only if it
        /// has classifications, followed by each additional profile that has any. Example: base {}
        /// and profiles A {3}, B {} give only A. Exceptions are not caught here.
        /// </summary>
        public StreamProfileInfo Request_Stream_Profile_Info(SessionContext clientSession, long cameraEntityID)
        {
            // A rights failure returns before any entity lookup, with a null culture.
            if (!GatewayServiceLogic.CheckUserRights(clientSession, cameraEntityID, RightType.Watch))
                return new StreamProfileInfo((ErrorCode)MessageTable.RIGHTS_NOT_ALLOWED.Number, null);
            
            var res = _entityAgent.GetHeavyweightEntityByID<VideoSourceEntity>(cameraEntityID);
            
            if(res.Result != Error.OK)
                return new StreamProfileInfo(res.Result.Code, null);
            
            var videoCamera = res.ReturnValue;
            var ret = new StreamProfileInfo(ErrorCode.OK, null);

            ret.AvailableVideoProfiles = new List<VideoProfileInfo>();
            if (videoCamera.BaseProfileStandard.Classifications.Any())
            {
                ret.AvailableVideoProfiles.Add(new VideoProfileInfo(videoCamera.BaseProfileStandard));
            }
            ret.AvailableVideoProfiles.AddRange(videoCamera.VideoProfiles
                .Where(p => p.Classifications.Any())
                .Select(p => new VideoProfileInfo(p)));

            return ret;
        }
    }
}
