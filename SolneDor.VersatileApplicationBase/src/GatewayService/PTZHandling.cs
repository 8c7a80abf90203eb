/*
 * Serves camera control requests from gateway sessions: listing PTZ preset positions, moving to a
 * preset, continuous pan/tilt/zoom, and day/night, iris and focus commands. Each public method
 * resolves the camera through InstallationManager and checks a right for the session. The outcome
 * goes into a result object whose error code comes from an ErrorCode or an Error number, and an
 * exception becomes ExceptionOccured. Preset moves go through the service found by LocateService
 * and a TriggerPresetProxy. PTZ and DNIF commands go to the injected camera image handler, or, for
 * dewarped cameras on non-web clients, to the gateway proxy. A command the camera configuration
 * does not allow is logged and reported as OK.
 */
using System;
using System.Collections.Generic;
using SolneDor.BusinessLogic;
using SolneDor.BusinessLogic.HeavyweightEntities;
using SolneDor.Base;
using SolneDor.DataAccess;
using SolneDor.VersatileApplicationBase.GatewayService;

namespace SolneDor.GatewayService
{
    internal class PTZHandling : Handling
    {
        /// <summary>
        /// The constructor stores null as given; Set_PTZ then sends nothing, and IsDnifAvailable
        /// returns false.
        /// </summary>
        private readonly ICameraImageHandler _imageHandler;

        public PTZHandling(IGatewayServiceLogic gatewayServiceLogic, ICameraImageHandler imageHandler)
            : base(gatewayServiceLogic)
        {
            _imageHandler = imageHandler;
        }

        /// <summary>
        /// Lists a camera's preset positions as name and ID pairs and needs the
        /// ExecuteEntityFunction right; without it Entity is set to null. If the camera is not
        /// found, nothing is added and no error code is set here. The closing info log runs on
        /// every path except an exception.
        /// </summary>
        public Entities Request_PTZ_Preset_List(SessionContext context, long cameraEntityID)
        {
            Entities entityData = new Entities();

            try
            {
                LightweightEntity entity = InstallationManager.GetLightweightEntity(GatewayServiceLogic.InstallationID, cameraEntityID);

                if (entity != null)
                {
                    if (GatewayServiceLogic.CheckUserRights(context, entity.ID, new RightType[] { RightType.ExecuteEntityFunction }))
                    {
                        List<LightweightEntity> subEntities = entity.GetLogicalChildren();

                        // Only direct logical children are examined, and only those with type code
                        // 9931 are listed, in child order.
                        foreach (LightweightEntity subEntity in subEntities)
                        {
                            // the preset position has the entity type 9931 solnedor.ptz.preset.entity.position
                            if ((long)subEntity.Type == 9931)
                            {
                                entityData.Entity.Add(new EntityInfo(subEntity.Name, subEntity.ID));
                            }
                        }

                        entityData.SetError(ErrorCode.OK, context.Culture);
                    }
                    else
                    {
                        entityData.SetError(ErrorCode.Noright_SearchExecuteEntityFunction, context.Culture);
                        entityData.Entity = null;
                    }
                }
            }
            catch (Exception ex)
            {
                Log.Error("Request_PTZ_Preset_List", " Exception occured: " + ex.Message);
                entityData.SetError(ErrorCode.ExceptionOccured);
                entityData.Entity = null;
                return entityData;
            }

            Log.Info("Request_PTZ_Preset_List", " Sent PTZ preset list of camera: " + cameraEntityID.ToString() + " to session with session ID: " + context.SessionID);
            return entityData;
        }

        /// <summary>
        /// Moves a camera to one of its preset positions. An unknown camera gives
        /// EntityNameNotFound, and a missing ExecuteEntityFunction right gives its own code, both
        /// returned early. If the heavyweight camera cannot be loaded, setResult stays
        /// Error.Unknown and that number becomes the error code.
        /// </summary>
        public ErrorObject Move_Camera_To_PTZ_Preset_Position(SessionContext context, long presetPositionID, long cameraID)
        {
            ErrorObject error = new ErrorObject();
            try
            {
                LightweightEntity camera = InstallationManager.GetLightweightEntity(GatewayServiceLogic.InstallationID, cameraID);

                if (camera == null)
                {
                    error.SetError(ErrorCode.EntityNameNotFound, context.Culture);
                    return error;
                }

                if (!GatewayServiceLogic.CheckUserRights(context, camera.ID, new RightType[] { RightType.ExecuteEntityFunction }))
                {
                    error.SetError(ErrorCode.Noright_SearchExecuteEntityFunction, context.Culture);
                    return error;
                }

                Error setResult = Error.Unknown;

                MethodResult<VideoSourceEntity> cameraResult = Installation.EntityAgent.GetHeavyweightEntityByID<VideoSourceEntity>(cameraID);
                if (cameraResult != null && cameraResult.Result == Error.OK)
                {
                    // With presets disabled in the camera configuration nothing is sent, yet the
                    // call reports OK.
                    if (cameraResult.ReturnValue.PresetPositionsEnabled)
                    {
                        setResult = MoveToPreset(context, presetPositionID, camera);
                    }
                    else
                    {
                        Log.Info("Move_Camera_To_PTZ_Preset_Position", " PTZ preset positions are disabled in camera configuration for camera " + cameraID.ToString());
                        setResult = Error.OK;
                    }
                }

                // The Error number is reinterpreted as the ErrorCode value with the same number.
                error.SetError((ErrorCode)setResult.Number, context.Culture);
            }
            catch (Exception ex)
            {
                Log.Error("Move_Camera_To_PTZ_Preset_Position", " Exception occured: " + ex.Message);
                error.SetError(ErrorCode.ExceptionOccured, null);
                return error;
            }

            return error;
        }

        /// <summary>
        /// Accepts the preset only if it is a type 9931 child of this camera, so an ID belonging to
        /// another camera is answered with CouldNotAccessService. It locates the service running
        /// the camera, opens a client protocol to that service's host, port and ID, and triggers
        /// the preset under the user's PTZ priority and priority timeout. The first failing step's
        /// error is returned, and the using block disposes the proxy on every return from inside
        /// it.
        /// </summary>
        private Error MoveToPreset(SessionContext context, long presetPositionID, LightweightEntity camera)
        {
            //get all subentities
            List<LightweightEntity> subEntities = camera.GetLogicalChildren();

            //find PTZ preset position Entity
            foreach (LightweightEntity subEntity in subEntities)
            {
                if ((long)subEntity.Type == 9931 && subEntity.ID == presetPositionID)
                {
                    MethodResult<LocateServiceResult> locateResult = Installation.EntityAgent.LocateService(camera.ID);
                    if (locateResult.Result != Error.OK)
                    {
                        Log.Info("MoveToPreset", $"Service ({camera.Name}/{camera.ID} not running: {locateResult.Result}");
                        return new Error(ErrorCode.CouldNotAccessService);
                    }

                    MethodResult<ICommunicationProtocol> communicationProtocolResult = Installation.CommunicationProtocolFactory.CreateClientCommunicationProtocol(
                        locateResult.ReturnValue.ServiceHost,
                        locateResult.ReturnValue.ServicePort,
                        locateResult.ReturnValue.ServiceId);

                    if (communicationProtocolResult.Result != Error.OK)
                    {
                        Log.Info("MoveToPreset", $"Could not create communication protocol for service {locateResult.ReturnValue.ServiceId.FormatAsIDWithOriginalValue()} ({locateResult.ReturnValue.ServiceHost}:{locateResult.ReturnValue.ServicePort}): {communicationProtocolResult.Result}");
                        return communicationProtocolResult.Result;
                    }

                    using (TriggerPresetProxy presetProxy = new TriggerPresetProxy())
                    {
                        // Init identifies the caller by the token's user name and user ID and the
                        // installation's client ID; TriggerPreset runs only if Init succeeded.
                        Error initResult = presetProxy.Init(communicationProtocolResult.ReturnValue, Installation.SrpcRequestNameRepository, context.Token.Payload.UserName, context.Token.Payload.UserId, Installation.ClientId);
                        if (initResult == SolneDor.Base.Error.OK)
                        {
                            // The preset is addressed by the entity's Name, not its ID.
                            // ThreadUtils.SleepAfterCreateNewEntity is called after the trigger
                            // whatever its result, and that result is returned.
                            initResult = presetProxy.TriggerPreset(context.UserProfile.ID, context.UserProfile.PTZPriority, context.UserProfile.PTZPriorityTimeout, subEntity.Name, VmsTimeout.Default);
                            ThreadUtils.SleepAfterCreateNewEntity();
                        }

                        return initResult;
                    }
                }
            }

            // Reached when no child matches both type 9931 and the requested ID.
            Log.Info("MoveToPreset", $"Preset Entity {presetPositionID} not found in camera {camera}");
            return new Error(ErrorCode.CouldNotAccessService);
        }

        /// <summary>
        /// Sends a continuous pan/tilt/zoom command and requires only the View right. A camera
        /// without PTZ capability, or a null image handler, is logged and reported as OK without
        /// sending anything. Web clients steer dewarped cameras through the image handler, and
        /// other clients through the gateway proxy. When that proxy is null, setResult stays
        /// Error.Unknown.
        /// </summary>
        public ErrorObject Set_PTZ(SessionContext context, long cameraID, PTZDirection ptzDirection, PTZZoom ptzZoom, PTZSpeed ptzSpeed)
        {
            ErrorObject error = new ErrorObject();

            try
            {
                LightweightEntity camera = InstallationManager.GetLightweightEntity(GatewayServiceLogic.InstallationID, cameraID);

                if (camera == null)
                {
                    error.SetError(ErrorCode.EntityNameNotFound, context.Culture);
                    return error;
                }

                if (!GatewayServiceLogic.CheckUserRights(context, camera.ID, new RightType[] { RightType.View }))
                {
                    error.SetError(ErrorCode.Noright_SearchExecuteEntityFunction, context.Culture);
                    return error;
                }

                // Features come from GetVsFeatures, so a dewarped camera counts as pannable even
                // when the device itself is not.
                VideoSourceEntity ent = Installation.EntityAgent.GetHeavyweightEntityByID<VideoSourceEntity>(cameraID).ReturnValue;

                VsFeatures features = GetVsFeatures(ent);

                bool isPTZAllowed = IsPTZAvailable(features, ent);

                Error setResult = Error.Unknown;

                if (isPTZAllowed && _imageHandler != null)
                {
                    // Calculate PTZ Speed
                    float panSpeed = 0.0f;
                    float tiltSpeed = 0.0f;
                    float zoomSpeed = 0.0f;

                    // Pan, tilt and zoom come back as signed speeds scaled by direction,
                    // sensitivity and the chosen speed level.
                    CalculatePTZSpeed(ptzDirection, ptzZoom, ptzSpeed, ent, out panSpeed, out tiltSpeed, out zoomSpeed);

                    // set PTZ
                    if (ent.Dewarping.Enabled)
                    {
                        if (context.Type == CLIENTTYPE.Webclient)
                        {
                            setResult = _imageHandler.SendDewarpingCommands(context.SessionID, cameraID, panSpeed, tiltSpeed, zoomSpeed);
                        }
                        else if (GatewayServiceLogic.Proxy != null)
                        {
                            setResult = GatewayServiceLogic.Proxy.SendDewarpingCommands(context.SessionID, cameraID,
                                panSpeed, tiltSpeed, zoomSpeed);
                        }
                    }
                    else
                    {
                        // Cameras without dewarping always go through the image handler with the
                        // user's profile, for every client type.
                        setResult = _imageHandler.SetPanTiltZoom(context, cameraID, panSpeed, tiltSpeed, zoomSpeed, context.UserProfile);
                    }
                }
                else
                {
                    Log.Info("Set_PTZ", " PTZ is disabled in camera configuration for camera " + cameraID.ToString());
                    setResult = Error.OK;
                }

                error.SetError((ErrorCode)setResult.Number, context.Culture);
            }
            catch (Exception ex)
            {
                Log.Error("Set_PTZ", " Exception occured: " + ex.Message);
                error.SetError(ErrorCode.ExceptionOccured, null);
                return error;
            }

            return error;
        }

        /// <summary>
        /// Sends a day/night, iris or focus command through the image handler. It uses the same
        /// lookup and View right check as Set_PTZ; when IsDnifAvailable is false, the command is
        /// skipped, logged and reported as OK.
        /// </summary>
        public ErrorObject Set_DayNight_Iris_Focus(SessionContext context, long cameraID, DNIFMode mode, DNIFCommand command)
        {
            ErrorObject error = new ErrorObject();

            try
            {
                LightweightEntity camera = InstallationManager.GetLightweightEntity(GatewayServiceLogic.InstallationID, cameraID);

                if (camera == null)
                {
                    error.SetError(ErrorCode.EntityNameNotFound, context.Culture);
                    return error;
                }

                if (!GatewayServiceLogic.CheckUserRights(context, camera.ID, new RightType[] { RightType.View }))
                {
                    error.SetError(ErrorCode.Noright_SearchExecuteEntityFunction, context.Culture);
                    return error;
                }

                VideoSourceEntity ent = Installation.EntityAgent.GetHeavyweightEntityByID<VideoSourceEntity>(cameraID).ReturnValue;

                VsFeatures features = GetVsFeatures(ent);

                Error setResult;

                // IsDnifAvailable also requires _imageHandler to be set, which the call below
                // relies on.
                if (IsDnifAvailable(features, ent))
                {
                    setResult = _imageHandler.SetDayNightIrisFocus(context, cameraID, mode, command, context.UserProfile);
                }
                else
                {
                    Log.Info("Set_DayNight_Iris_Focus", " PTZ is disabled in camera configuration for camera " + cameraID.ToString());
                    setResult = Error.OK;
                }

                error.SetError((ErrorCode)setResult.Number, context.Culture);
            }
            catch (Exception ex)
            {
                Log.Error("Set_DayNight_Iris_Focus", " Exception occured: " + ex.Message);
                error.SetError(ErrorCode.ExceptionOccured, null);
                return error;
            }

            return error;
        }

        /// <summary>
        /// Turns the request into signed speeds. Direction gives -1, 0 or 1 per axis, zoom gives
        /// -1, 0 or 1, and the speed level gives 33, 66 or 100. Example: UPLEFT, ZOOMIN and MEDIUM
        /// with sensitivity 50 give pan -1 * 0.5 * 66 = -33, tilt 33 and zoom 66. An unlisted enum
        /// value leaves its part at 0, and an unlisted speed level makes all three 0.
        /// </summary>
        private void CalculatePTZSpeed(PTZDirection ptzDirection, PTZZoom ptzZoom, PTZSpeed ptzSpeed, VideoSourceEntity ent, out float panSpeed, out float tiltSpeed, out float zoomSpeed)
        {
            panSpeed = 0.0f;
            tiltSpeed = 0.0f;
            zoomSpeed = 0.0f;
            float speed = 0.0f;
            switch (ptzDirection)
            {
                case PTZDirection.NONE:
                    panSpeed = 0f;
                    tiltSpeed = 0f;
                    break;
                case PTZDirection.UP:
                    panSpeed = 0f;
                    tiltSpeed = 1f;
                    break;
                case PTZDirection.DOWN:
                    panSpeed = 0f;
                    tiltSpeed = -1f;
                    break;
                case PTZDirection.RIGHT:
                    panSpeed = 1f;
                    tiltSpeed = 0f;
                    break;
                case PTZDirection.UPRIGHT:
                    panSpeed = 1f;
                    tiltSpeed = 1f;
                    break;
                case PTZDirection.DOWNRIGHT:
                    panSpeed = 1f;
                    tiltSpeed = -1f;
                    break;
                case PTZDirection.LEFT:
                    panSpeed = -1f;
                    tiltSpeed = 0f;
                    break;
                case PTZDirection.UPLEFT:
                    panSpeed = -1f;
                    tiltSpeed = 1f;
                    break;
                case PTZDirection.DOWNLEFT:
                    panSpeed = -1f;
                    tiltSpeed = -1f;
                    break;
            }

            switch (ptzZoom)
            {
                case PTZZoom.NONE:
                    zoomSpeed = 0f;
                    break;
                case PTZZoom.ZOOMIN:
                    zoomSpeed = 1f;
                    break;
                case PTZZoom.ZOOMOUT:
                    zoomSpeed = -1f;
                    break;
            }

            switch (ptzSpeed)
            {
                case PTZSpeed.SLOW:
                    speed = 33f;
                    break;
                case PTZSpeed.MEDIUM:
                    speed = 66f;
                    break;
                case PTZSpeed.FAST:
                    speed = 100f;
                    break;
            }

            // The flip reverses only the arrow axes; zoom direction is never inverted.
            if (ent.SwitchArrowButtons)
            {
                panSpeed = panSpeed * -1f;
                tiltSpeed = tiltSpeed * -1f;
            }

            // PTZSensitivityValue acts as a percentage on pan and tilt only: 100 leaves them
            // unchanged, and 0 stops them while zoom still moves.
            panSpeed = panSpeed * (ent.PTZSensitivityValue / 100f);
            tiltSpeed = tiltSpeed * (ent.PTZSensitivityValue / 100f);

            panSpeed = panSpeed * speed;
            tiltSpeed = tiltSpeed * speed;
            zoomSpeed = zoomSpeed * speed;
        }

        /// <summary>
        /// Checks, if PTZ is allowed for current camera.
        /// </summary>
        /// <param name="features">Camera features</param>
        /// <param name="videoSourceEntity">Camera</param>
        /// <returns>True, if PTZ is allowed. False, otherwise.</returns>
        private bool IsPTZAvailable(VsFeatures features, VideoSourceEntity videoSourceEntity)
        {
            // True when either the adjusted features or the entity's own features report any
            // continuous or absolute pan, tilt or zoom, and the camera has PTZ control enabled or
            // uses dewarping. With dewarping on, the features from GetVsFeatures always satisfy
            // the first part, so the result is true.
            if ((features.CanContinuousPan || features.CanContinuousTilt || features.CanContinuousZoom ||
                features.CanAbsolutePan || features.CanAbsoluteTilt || features.CanAbsoluteZoom ||
                videoSourceEntity.Features.CanContinuousPan || videoSourceEntity.Features.CanContinuousTilt || videoSourceEntity.Features.CanContinuousZoom ||
                videoSourceEntity.Features.CanAbsolutePan || videoSourceEntity.Features.CanAbsoluteTilt || videoSourceEntity.Features.CanAbsoluteZoom) &&
                (videoSourceEntity.PTZControlAvailable || videoSourceEntity.Dewarping.Enabled))
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Checks, if DNIF is allowed for current camera.
        /// </summary>
        /// <param name="features">Camera features</param>
        /// <param name="videoSourceEntity">Camera</param>
        /// <returns>True, if DNIF is allowed. False, otherwise.</returns>
        private bool IsDnifAvailable(VsFeatures features, VideoSourceEntity videoSourceEntity)
        {
            // Unlike IsPTZAvailable, only the passed features are checked, not the entity's own,
            // and dewarping does not stand in for PTZControlAvailable.
            if ((features.CanNullLux || features.CanAutoNullLux || features.CanIris || features.CanAutoIris ||
                features.CanFocus || features.CanAutoFocus) && videoSourceEntity.PTZControlAvailable && _imageHandler != null)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Returns adapted features for Fisheye cameras. Needed to enable PTZ for fisheye cameras.
        /// </summary>
        /// <param name="entity">Current camera</param>
        /// <returns><see cref="VsFeatures"/> for fisheye cameras, if dewarping is enabled, original <see cref="VsFeatures"/> otherwise.</returns>
        private VsFeatures GetVsFeatures(VideoSourceEntity entity)
        {
            VsFeatures features = entity.Features;
            if (entity.Dewarping.Enabled)
            {
                // Only the three continuous flags are set here; no other flag the device reports,
                // including those IsDnifAvailable reads, is carried over.
                features = new VsFeatures
                {
                    CanContinuousPan = true,
                    CanContinuousTilt = true,
                    CanContinuousZoom = true
                };
            }

            return features;
        }
    }
}
