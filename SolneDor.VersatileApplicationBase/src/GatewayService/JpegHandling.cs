/*
 * Serves camera JPEG images to gateway sessions in three forms: single live or archive frames
 * returned as base64 inside a CameraImage, raw JPEG streams, or continuous MJPEG streams prepared
 * through a transcoding channel. Each public entry point first looks up the camera and checks the
 * session's rights, and most also check that the camera and its parents are enabled and
 * error-free. Frames come from the injected ICameraImageHandler. Single-image paths and the bare
 * archive path announce a VideoSourceUserExportSingle event on a background task once a frame is
 * delivered. Failures come back as error codes on the returned object or as a null stream, and
 * exceptions are logged instead of propagated in every method except the VMD zone path.
 */
using SolneDor.BusinessLogic;
using SolneDor.BusinessLogic.HeavyweightEntities;
using SolneDor.BusinessLogic.HeavyweightEvents;
using SolneDor.Media;
using SolneDor.Base;
using SolneDor.VersatileApplicationBase.GatewayService;
using SolneDor.EventInterface;
using System;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using System.ServiceModel.Web;
using System.Drawing;

namespace SolneDor.GatewayService
{
    /// <summary>
    /// Request handler for camera JPEG requests; the GatewayServiceLogic passed to the base
    /// constructor supplies the rights checks, base64 encoding, transcoding setup and proxy used
    /// below.
    /// </summary>
    internal class JpegHandling : Handling
    {
        /// <summary>
        /// Source of live and archive frames and of streaming sessions. The constructor stores it
        /// as given, so several paths check it for null and fall back to a "no image available"
        /// frame or a configuration error instead of calling it.
        /// </summary>
        private readonly ICameraImageHandler _imageHandler;

        /// <summary>
        /// No validation happens here, so a null image handler is accepted and only shows up later
        /// as missing images or configuration errors.
        /// </summary>
        public JpegHandling(IGatewayServiceLogic gatewayServiceLogic, ICameraImageHandler imageHandler)
            : base(gatewayServiceLogic)
        {
            _imageHandler = imageHandler;
        }

        /// <summary>
        /// Live frame as base64 without the timestamp option; the private overload does the checks
        /// and fills the result.
        /// </summary>
        public CameraImage Request_Live_JPEG(SessionContext context, long cameraEntityID, int imageWidth)
        {
            return Request_Live_JPEG(context, cameraEntityID, imageWidth, false);
        }

        /// <summary>
        /// Same as Request_Live_JPEG, but passes timestampBelow = true through to the image handler
        /// along with the width.
        /// </summary>
        public CameraImage Request_Live_JPEG_With_Timestamp(SessionContext context, long cameraEntityID, int imageWidth)
        {
            return Request_Live_JPEG(context, cameraEntityID, imageWidth, true);
        }

        /// <summary>
        /// Runs the checks in a fixed order: camera exists, ACCESS_ENTITY right, camera and parents
        /// enabled, then camera and parents error-free. The first check that fails decides the
        /// error code, and SetCameraImageError clears the identity fields. The frame is fetched
        /// only after all four pass, so a session without the right gets
        /// Gateway_UserAuthorizationNeeded whatever the camera's state.
        /// </summary>
        private CameraImage Request_Live_JPEG(SessionContext context, long cameraEntityID, int imageWidth, bool timestampBelow)
        {
            CameraImage cameraImageOut = new CameraImage();
            try
            {
                LightweightEntity camera = Installation.EntityAgent.GetLightweightEntity(cameraEntityID);
                if (camera != null)
                {
                    if (this.GatewayServiceLogic.CheckUserRights(context, camera.ID, RightType.ACCESS_ENTITY))
                    {
                        if (Installation.EntityAgent.IsEntityAndAllParentsEnabled(camera.ID))
                        {
                            if (Installation.EntityAgent.IsEntityAndAllParentsWithoutError(camera.ID))
                            {
                                // Identity is filled in before the fetch. If no frame bytes arrive
                                // or encoding yields an empty string, these fields stay set with
                                // an empty thumbnail and no SetError call is made, so the result
                                // keeps the CameraImage's initial error state.
                                cameraImageOut.Camera.Name = camera.Name;
                                cameraImageOut.Camera.EntityID = camera.ID;
                                cameraImageOut.Camera.Thumbnail = string.Empty;

                                // Can block the request thread for about 2.5 s of sleeping while
                                // WaitForLiveImage retries frames whose timestamp is 0.
                                MediaFrame mediaFrame = WaitForLiveImage(context, cameraImageOut.Camera.EntityID, imageWidth, timestampBelow);
                                if (mediaFrame.FrameData != null)
                                {
                                    string base64 = string.Empty;
                                    using (MemoryStream imageStream = new MemoryStream())
                                    {
                                        // FrameData is cast to byte[], so this path expects the
                                        // handler to deliver encoded JPEG bytes. Copying them into
                                        // a MemoryStream lets GetMemoryAsBase64 produce the
                                        // thumbnail string.
                                        imageStream.Write((byte[])mediaFrame.FrameData, 0, ((byte[])mediaFrame.FrameData).Length);
                                        base64 = this.GatewayServiceLogic.GetMemoryAsBase64(imageStream);
                                    }

                                    if (!string.IsNullOrEmpty(base64))
                                    {
                                        cameraImageOut.Camera.Thumbnail = base64;
                                        cameraImageOut.SetError(ErrorCode.Ok, context.Culture);
                                        // The reported timestamp is the frame's own, not the time
                                        // of the request.
                                        cameraImageOut.Timestamp = mediaFrame.TimeStamp;

                                        // Audit event recording that this user fetched a frame
                                        // from this camera. ExportTarget joins the user name and
                                        // client IP, and MediaTime is the server's current time
                                        // rather than the frame timestamp.
                                        VideoSourceUserExportSingle evt = new VideoSourceUserExportSingle
                                        {
                                            EventID = InstallationManager.GetNextId(Installation.InstallationID),
                                            InstallationID = Installation.InstallationID,
                                            CauseID = context.GetUserID(),
                                            SolneDorUser = context.GetUserName(),
                                            SourceID = cameraEntityID,
                                            VideoSourceName = camera.Name,
                                            MediaTime = TimeConversion.DateTimeToLong(DateTime.Now),
                                            ExportTarget = context.GetUserName() + " " + context.IpAddress,
                                            ActiveDirectoryUser = string.Empty,
                                        };
                                        // Announced on a separately started Task so the reply does
                                        // not wait for event delivery. An exception thrown inside
                                        // the task is not caught by the surrounding try and does
                                        // not change the result.
                                        Task task = new Task(() =>
                                        {
                                            Installation.EventAgent.Announce(evt);
                                        });
                                        task.Start();
                                    }
                                }
                            }
                            else
                            {
                                // The camera's inherited status is cast directly to an ErrorCode,
                                // so the client sees the error carried by the entity or one of its
                                // parents.
                                SetCameraImageError(cameraImageOut, context, (ErrorCode)camera.InheritedStatus);
                            }
                        }
                        else
                        {
                            // Reached when the camera or any parent is disabled, regardless of
                            // error state, because the enabled check runs first.
                            SetCameraImageError(cameraImageOut, context, ErrorCode.Gateway_CameraDeactivated);
                        }
                    }
                    else
                    {
                        SetCameraImageError(cameraImageOut, context, ErrorCode.Gateway_UserAuthorizationNeeded);
                    }
                }
                else
                {
                    // A null lookup result is the only way this code reports an unknown camera ID;
                    // the right is not checked in that case.
                    SetCameraImageError(cameraImageOut, context, ErrorCode.Gateway_CameraEntityNotFound);
                }

            }
            catch (Exception ex)
            {
                // Only the exception message is logged here, together with the timestampBelow
                // flag, and the reply carries Gateway_UnknownError with blanked identity.
                Log.Error(nameof(Request_Live_JPEG), string.Format(" TimestampBelow: {0}, Exception occurred: {1}", timestampBelow, ex.Message));
                SetCameraImageError(cameraImageOut, context, ErrorCode.Gateway_UnknownError);
                return cameraImageOut;
            }
            return cameraImageOut;
        }

        /// <summary>
        /// Sets an error on the image and blanks its camera identity: EntityID -1 and an empty name
        /// and thumbnail, so a failed reply never carries the requested camera's details. The
        /// context is needed for the culture-specific error text.
        /// </summary>
        private static void SetCameraImageError(CameraImage cameraImage, SessionContext context, ErrorCode errorCode)
        {
            cameraImage.SetError(errorCode, context.Culture);
            cameraImage.Camera.EntityID = -1;
            cameraImage.Camera.Name = "";
            cameraImage.Camera.Thumbnail = "";
        }

        /// <summary>
        /// Fetches one live frame, retrying while its TimeStamp is 0. Example: if every call
        /// returns TimeStamp 0, the handler is called once, then ten more times with a 250 ms sleep
        /// before each, giving 11 calls and 2.5 s of sleep, and the last zero-timestamp frame is
        /// returned anyway. A width of 0 or less, or a missing handler, skips every call and
        /// returns a frame built only from the Gateway_NoCameraImageAvailable error.
        /// </summary>
        private MediaFrame WaitForLiveImage(SessionContext context, long entityId, int imageWidth, bool timestampBelow = false)
        {
            MediaFrame mediaFrame = new MediaFrame(new Error(ErrorCode.Gateway_NoCameraImageAvailable));
            if (imageWidth > 0 && _imageHandler != null)
            {
                // Try to get a valid JPEG image
                mediaFrame = _imageHandler.GetLiveImage(context, entityId, imageWidth, timestampBelow);

                // A zero TimeStamp is treated as "no image yet". Any nonzero value ends the
                // retries, whether or not FrameData is set.
                if (mediaFrame.TimeStamp == 0)
                {
                    for (int i = 0; i < 10; i++)
                    {
                        if (mediaFrame.TimeStamp != 0)
                        {
                            break;
                        }
                        // Sleeps on the calling thread, which for every caller in this class is
                        // the thread serving the request.
                        Thread.Sleep(250);
                        mediaFrame = _imageHandler.GetLiveImage(context, entityId, imageWidth, timestampBelow);
                    }
                }
            }
            return mediaFrame;
        }


        /// <summary>
        /// Returns the current live JPEG image of a camera which is newly drawn with all VMD Zones.
        /// </summary>
        public CameraImage Request_Live_JPEG_With_VMD_Zones(SessionContext context, long cameraEntityID, int imageWidth)
        {
            CameraImage cameraImage = new CameraImage();

            // Requires VIDEO_ANALYTICS_VIEW_CONFIG instead of ACCESS_ENTITY and skips the
            // existence and enabled/error checks the other live paths make. Errors here are set
            // without a culture.
            if (!GatewayServiceLogic.CheckUserRights(context, cameraEntityID, RightType.VIDEO_ANALYTICS_VIEW_CONFIG))
            {
                cameraImage.SetError(ErrorCode.Gateway_UserAuthorizationNeeded);
                return cameraImage;
            }

            // Get live image
            MediaFrame mediaFrame = _imageHandler.GetLiveImage(context, cameraEntityID, imageWidth);
            // Only one attempt is made, with no timestamp retry and no timestampBelow flag. Any
            // non-Ok result from the handler is passed through as the image's error code.
            if (mediaFrame.Result.Code != ErrorCode.Ok)
            {
                cameraImage.SetError(mediaFrame.Result.Code);
                return cameraImage;
            }

            return Draw_VMD_Zones(mediaFrame, cameraEntityID);
        }
        /// <summary>
        /// Returns a JPEG image with drawn VMD Zones.
        /// </summary>
        /// <param name="mediaFrame">The media frame to make changes to. This gets stored then as the FrameData of the CameraImage</param>
        /// <param name="cameraEntityID">The ID of the camera.</param>
        private CameraImage Draw_VMD_Zones(MediaFrame mediaFrame, long cameraEntityID)
        {
            // Convert JPEG image to bitmap
            if (!ImageProcessing.ConvertMediaFrame(ref mediaFrame, MediaFrameTargetFormat.BitmapImageTargetFormat))
            {
                // A failed bitmap conversion returns a fresh CameraImage with
                // Gateway_NoCameraImageAvailable and no camera identity.
                CameraImage cameraImage = new CameraImage();
                cameraImage.SetError(ErrorCode.Gateway_NoCameraImageAvailable);
                return cameraImage;
            }

            // Get drawn image
            Image drawnImage = (Image)mediaFrame.FrameData;
            // ShowVmdZones receives the bitmap held in mediaFrame.FrameData. The second
            // ConvertMediaFrame call then encodes that same frame back to JPEG, so whatever is
            // drawn on this Image object ends up in the returned thumbnail.
            VmdZoneHandling vmdZoneHandling = new VmdZoneHandling(Installation.EntityAgent);
            vmdZoneHandling.ShowVmdZones(cameraEntityID, true, drawnImage);
            // The camera is looked up only for its name; a null result leaves Name null through
            // camera?.Name instead of failing.
            LightweightEntity camera = Installation.EntityAgent.GetLightweightEntity(cameraEntityID);

            // After this conversion FrameData holds JPEG bytes again, which the byte[] cast below
            // relies on.
            if (!ImageProcessing.ConvertMediaFrame(ref mediaFrame, MediaFrameTargetFormat.JpegTargetFormat))
            {
                CameraImage cameraImage = new CameraImage();
                cameraImage.SetError(ErrorCode.Gateway_NoCameraImageAvailable);
                return cameraImage;
            }

            // Convert JPEG image to base64 for consumption via Webclient
            Camera cameraItem = new Camera()
            {
                Name = camera?.Name,
                EntityID = cameraEntityID,
                Thumbnail = Convert.ToBase64String((byte[])mediaFrame.FrameData)
            };

            // Return CameraImage with converted mediaFrame contents
            CameraImage cameraObj = new CameraImage()
            {
                Camera = cameraItem,
                Timestamp = mediaFrame.TimeStamp
            };
            // Success is set without a culture, unlike in Request_Live_JPEG.
            cameraObj.SetError(ErrorCode.Ok);
            return cameraObj;
        }

        /// <summary>
        /// Returns the raw JPEG bytes as a stream for direct HTTP delivery, or null on any failure,
        /// so a missing camera, a denied right and a missing frame all look the same to the caller.
        /// Uses the combined enabled-and-error-free check and announces no export event.
        /// </summary>
        public Stream Request_Bare_Live_JPEG(SessionContext context, long cameraEntityID, int imageWidth)
        {
            try
            {
                // Looks the camera up through InstallationManager with the installation ID,
                // whereas Request_Live_JPEG uses Installation.EntityAgent.
                LightweightEntity camera = InstallationManager.GetLightweightEntity(Installation.InstallationID, cameraEntityID);
                if (camera != null && this.GatewayServiceLogic.CheckUserRights(context, camera.ID, RightType.ACCESS_ENTITY))
                {
                    if (Installation.EntityAgent.IsEntityAndAllParentsEnabledAndWithoutError(camera.ID))
                    {
                        // imageWidth must be positive, or WaitForLiveImage returns a frame without
                        // fetching an image and this method returns null.
                        MediaFrame mediaFrame = WaitForLiveImage(context, camera.ID, imageWidth);
                        if (mediaFrame.FrameData != null)
                        {
                            // WebOperationContext.Current exists only inside a WCF web request.
                            // Outside one, the content type is not set but the stream is still
                            // returned.
                            if (WebOperationContext.Current != null)
                            {
                                WebOperationContext.Current.OutgoingResponse.ContentType = "image/jpeg";
                            }
                            // The stream covers the whole frame buffer and starts at position 0.
                            return new MemoryStream((byte[])mediaFrame.FrameData, 0, ((byte[])mediaFrame.FrameData).Length);
                        }
                        return null;
                    }
                }
                return null;
            }
            catch (Exception ex)
            {
                Log.Error(nameof(Request_Bare_Live_JPEG), " Exception occured: " + ex.Message);
                return null;
            }
        }

        /// <summary>
        /// Sets up a continuous live MJPEG stream for a session. After the usual existence,
        /// ACCESS_ENTITY, enabled and error-free checks, it asks GatewayServiceLogic for a
        /// transcoding channel and starts streaming on that channel through the image handler. It
        /// then registers the resulting stream object with the proxy under its UniqueID, which is
        /// returned as Id together with the cached JPEG as a first image. Every outcome is reported
        /// as an error code on the returned CameraJpegImage.
        /// </summary>
        public CameraJpegImage Prepare_Live_JPEG_Stream(SessionContext context, long cameraEntityID, int imageWidth)
        {
            CameraJpegImage cameraJpegImageOut = new CameraJpegImage();
            try
            {
                LightweightEntity camera = InstallationManager.GetLightweightEntity(Installation.InstallationID, cameraEntityID);
                if (camera != null)
                {
                    // Logged before the rights check, so denied requests also leave a trace.
                    Log.Info(nameof(Prepare_Live_JPEG_Stream), " Session with session ID: " + context?.ToString() + " requesting live stream for camera '" + camera.Name + "' (" + cameraEntityID + ").");

                    if (this.GatewayServiceLogic.CheckUserRights(context, camera.ID, RightType.ACCESS_ENTITY))
                    {
                        if (Installation.EntityAgent.IsEntityAndAllParentsEnabled(camera.ID))
                        {
                            if (Installation.EntityAgent.IsEntityAndAllParentsWithoutError(camera.ID))
                            {
                                // Only webclient sessions get webclientType true in the channel
                                // settings. Other sessions get Gateway_NotWebclient recorded now,
                                // but setup continues and any later SetError on the path replaces
                                // it.
                                bool webclientType = false;
                                if (context.Type == CLIENTTYPE.Webclient)
                                {
                                    webclientType = true;
                                }
                                else
                                {
                                    cameraJpegImageOut.SetError(ErrorCode.Gateway_NotWebclient, context.Culture);
                                }

                                // connect to transcoding engine(s) and get channel number
                                MethodResult<long> result = this.GatewayServiceLogic.FindTranscodingChannelAndConfigureIt(
                                    new TranscodingChannelSettings
                                    {
                                        CameraID = cameraEntityID,
                                        Mode = StreamMode.LIVE,
                                        Width = imageWidth,
                                        FPS = 25,
                                        Codec = "mjpeg",
                                        WebclientType = webclientType
                                    }, context);

                                // The channel request is fixed at 25 FPS MJPEG in LIVE mode, with
                                // only the width taken from the caller. A non-OK result means no
                                // channel was configured, so nothing is started; on success
                                // ReturnValue carries the channel number.
                                if (result.Result != Error.OK)
                                {
                                    cameraJpegImageOut.SetError(ErrorCode.Gateway_TranscodingConfigurationFailed, context.Culture);
                                    Log.Warn(nameof(Prepare_Live_JPEG_Stream), " No free transcoding channels or TranscodingEngine not running to serve session " + context?.ToString());
                                }
                                else
                                {
                                    // Both are needed: the handler starts the stream and the proxy
                                    // links it to the session, so either being null gives a
                                    // configuration error.
                                    if (_imageHandler != null && this.GatewayServiceLogic.Proxy != null)
                                    {

                                        var task = Task.Factory.StartNew(
                                           () =>
                                           {
                                               // Try to get a valid JPEG image
                                               return _imageHandler.GetLiveImage(context, cameraEntityID, imageWidth);
                                           }
                                       );

                                        // StartStreaming gets the channel number from the
                                        // configuration result plus the camera and session IDs. A
                                        // null return is reported as a configuration failure.
                                        LiveJPEGObject streamObj = _imageHandler.StartStreaming(result.ReturnValue, cameraEntityID, context.SessionID);

                                        if (streamObj != null)
                                        {
                                            cameraJpegImageOut.Id = streamObj.UniqueID;
                                            // The first image comes from the handler's cache for
                                            // this camera, not from a fresh fetch.
                                            cameraJpegImageOut.JpegImage = _imageHandler.GetJpegImageFromCache(cameraEntityID);

                                            // link view port with jpeg session ID
                                            this.GatewayServiceLogic.Proxy.AddVideoSessionIDForWebclient(streamObj.UniqueID, context.SessionID, streamObj);

                                            cameraJpegImageOut.SetError(ErrorCode.Ok, context.Culture);
                                        }
                                        else
                                        {
                                            cameraJpegImageOut.SetError(ErrorCode.Gateway_TranscodingConfigurationFailed, context.Culture);
                                            Log.Warn(nameof(Prepare_Live_JPEG_Stream), " RTSP proxy isn't running to serve '" + context.SessionID + "', please check RTSP port configuration.");
                                        }
                                    }
                                    else
                                    {
                                        cameraJpegImageOut.SetError(ErrorCode.Gateway_TranscodingConfigurationFailed, context.Culture);
                                        Log.Warn(nameof(Prepare_Live_JPEG_Stream), " RTSP proxy isn't running to serve '" + context.SessionID + "', please check RTSP port configuration.");
                                    }
                                }
                            }
                            else
                            {
                                // As in Request_Live_JPEG, the inherited entity status becomes the
                                // error code.
                                cameraJpegImageOut.SetError(((ErrorCode)camera.InheritedStatus), context.Culture);
                            }
                        }
                        else
                        {
                            cameraJpegImageOut.SetError(ErrorCode.Gateway_CameraDeactivated, context.Culture);
                        }
                    }
                    else
                    {
                        cameraJpegImageOut.SetError(ErrorCode.Gateway_UserAuthorizationNeeded, context.Culture);
                        Log.Info(nameof(Prepare_Live_JPEG_Stream), " Session with session ID: " + context.SessionID + " doesn't have the rights for watching the live stream of " + cameraEntityID + ".");
                    }
                }
                else
                {
                    cameraJpegImageOut.SetError(ErrorCode.Gateway_CameraEntityNotFound, context.Culture);
                }
            }
            catch (Exception ex)
            {
                Log.Error(nameof(Prepare_Live_JPEG_Stream), " Exception occured: " + ex.Message);
                // No culture is passed on the exception path.
                cameraJpegImageOut.SetError(ErrorCode.Gateway_UnknownError);
                return cameraJpegImageOut;
            }

            // Success is logged only when the final error code is 0.
            if (cameraJpegImageOut.ErrorCode == 0)
            {
                Log.Info(nameof(Prepare_Live_JPEG_Stream), " Live stream prepared for session with session ID: " + context.SessionID + " for camera " + cameraEntityID);
            }

            return cameraJpegImageOut;
        }

        /// <summary>
        /// Archive counterpart of Prepare_Live_JPEG_Stream. It requires VIDEOREPLAY, honours the
        /// session's restricted archive time, and checks that archive exists at the timestamp
        /// before asking for an ARCHIVE-mode channel starting there. Unlike the live version, only
        /// the stream Id is returned, with no cached first image.
        /// </summary>
        public CameraJpegImage Prepare_Archive_JPEG_Stream(SessionContext context, long cameraEntityID, long timestamp, int imageWidth)
        {
            CameraJpegImage cameraJpegImageOut = new CameraJpegImage();
            try
            {
                LightweightEntity camera = InstallationManager.GetLightweightEntity(Installation.InstallationID, cameraEntityID);
                if (camera != null)
                {
                    Log.Info(nameof(Prepare_Archive_JPEG_Stream), " Session with session ID: " + context.SessionID + " requesting archive stream for camera '" + camera.Name + "' (" + cameraEntityID + ").");

                    // The right is computed first and may then be withdrawn by the archive-time
                    // window, so both conditions must hold.
                    bool right = this.GatewayServiceLogic.CheckUserRights(context, camera.ID, RightType.VIDEOREPLAY);

                    //check restricted archive time
                    if (context.GetRestrictedArchiveTime() > 0)
                    {
                        // A positive limit denies timestamps further back than the limit. Example:
                        // with now at 1000 and a limit of 300, timestamp 650 gives 350 > 300 and
                        // is denied, while 700 gives exactly 300 and is allowed. A limit of 0 or
                        // less turns the check off.
                        var toasterTime = TimeConversion.DateTimeToLong(DateTime.Now);
                        var maxDiff = context.GetRestrictedArchiveTime();

                        if (toasterTime - timestamp > maxDiff)
                        {
                            right = false;
                        }
                    }

                    if (right)
                    {
                        if (Installation.EntityAgent.IsEntityAndAllParentsEnabled(camera.ID))
                        {
                            if (Installation.EntityAgent.IsEntityAndAllParentsWithoutError(camera.ID))
                            {
                                //check if archive is avaliable for requested time stamp
                                if (this.GatewayServiceLogic.CheckIfArchiveExists(camera, timestamp, context.Token))
                                {
                                    // Same webclient handling as the live stream: a non-webclient
                                    // error is recorded but may be replaced further down.
                                    bool webclientType = false;
                                    if (context.Type == CLIENTTYPE.Webclient)
                                    {
                                        webclientType = true;
                                    }
                                    else
                                    {
                                        cameraJpegImageOut.SetError(ErrorCode.Gateway_NotWebclient, context.Culture);
                                    }

                                    // connect to transcoding engine(s) and get channel number
                                    MethodResult<long> result = this.GatewayServiceLogic.FindTranscodingChannelAndConfigureIt(
                                        new TranscodingChannelSettings
                                        {
                                            CameraID = cameraEntityID,
                                            Mode = StreamMode.ARCHIVE,
                                            Timestamp = timestamp,
                                            Width = imageWidth,
                                            Height = 0,
                                            FPS = 25,
                                            Codec = "mjpeg",
                                            WebclientType = webclientType
                                        }, context);

                                    // The channel was requested with an explicit Height of 0 next
                                    // to the caller's width. Without a channel, setup ends with a
                                    // configuration error.
                                    if (result.Result != Error.OK)
                                    {
                                        cameraJpegImageOut.SetError(ErrorCode.Gateway_TranscodingConfigurationFailed, context.Culture);
                                        Log.Warn(nameof(Prepare_Archive_JPEG_Stream), " No free transcoding channels or TranscodingEngine not running to serve session " + context.SessionID);
                                    }
                                    else
                                    {
                                        if (_imageHandler != null && this.GatewayServiceLogic.Proxy != null)
                                        {
                                            // The UniqueID of the returned ArchiveJPEGObject is
                                            // both the Id sent back and the key under which the
                                            // proxy links the stream to the session.
                                            ArchiveJPEGObject streamObj = _imageHandler.StartArchiveStreaming(result.ReturnValue, cameraEntityID, context.SessionID);

                                            if (streamObj != null)
                                            {
                                                cameraJpegImageOut.Id = streamObj.UniqueID;

                                                // link view port with jpeg session ID
                                                this.GatewayServiceLogic.Proxy.AddVideoSessionIDForWebclient(cameraJpegImageOut.Id, context.SessionID, streamObj);

                                                cameraJpegImageOut.SetError(ErrorCode.Ok, context.Culture);
                                            }
                                            else
                                            {
                                                cameraJpegImageOut.SetError(ErrorCode.Gateway_TranscodingConfigurationFailed, context.Culture);
                                                Log.Warn(nameof(Prepare_Archive_JPEG_Stream), " RTSP proxy isn't running to serve '" + context.SessionID + "', please check RTSP port configuration.");
                                            }
                                        }
                                        else
                                        {
                                            cameraJpegImageOut.SetError(ErrorCode.Gateway_TranscodingConfigurationFailed, context.Culture);
                                            Log.Warn(nameof(Prepare_Archive_JPEG_Stream), " RTSP proxy isn't running to serve '" + context.SessionID + "', please check RTSP port configuration.");
                                        }
                                    }
                                }
                                else
                                {
                                    // A missing archive at the timestamp is reported before any
                                    // transcoding channel is requested.
                                    cameraJpegImageOut.SetError(ErrorCode.Gateway_NoArchiveImageAvailable, context.Culture);
                                }
                            }
                            else
                            {
                                cameraJpegImageOut.SetError(((ErrorCode)camera.InheritedStatus), context.Culture);
                            }
                        }
                        else
                        {
                            cameraJpegImageOut.SetError(ErrorCode.Gateway_CameraDeactivated, context.Culture);
                        }
                    }
                    else
                    {
                        cameraJpegImageOut.SetError(ErrorCode.Gateway_UserAuthorizationNeeded, context.Culture);
                        Log.Info(nameof(Prepare_Archive_JPEG_Stream), " Session with session ID: " + context.SessionID + " doesn't have the rights for watching the archive stream of " + cameraEntityID + ".");
                    }
                }
                else
                {
                    cameraJpegImageOut.SetError(ErrorCode.Gateway_CameraEntityNotFound, context.Culture);
                }
            }
            catch (Exception ex)
            {
                Log.Error(nameof(Prepare_Archive_JPEG_Stream), " Exception occured: " + ex.Message);
                cameraJpegImageOut.SetError(ErrorCode.Gateway_UnknownError);
                return cameraJpegImageOut;
            }

            if (cameraJpegImageOut.ErrorCode == 0)
            {
                Log.Info(nameof(Prepare_Archive_JPEG_Stream), " Archive stream prepared for session with session ID: " + context.SessionID + " for camera " + cameraEntityID);
            }

            return cameraJpegImageOut;
        }

        /// <summary>
        /// Single archive frame at the timestamp, with no stepping.
        /// </summary>
        public Stream Request_Bare_Archive_JPEG(SessionContext context, long cameraEntityID, int imageWidth, long timestamp)
        {
            return Request_Bare_Archive_JPEG_Stepwise(context, cameraEntityID, imageWidth, timestamp, StepDirection.NONE);
        }

        /// <summary>
        /// Returns the raw JPEG of one archive frame, optionally stepped from the timestamp in the
        /// given direction, or null on any failure. It checks VIDEOREPLAY, the restricted archive
        /// window and archive existence, but not whether the camera is enabled or error-free. A
        /// delivered frame is recorded as an export event.
        /// </summary>
        public Stream Request_Bare_Archive_JPEG_Stepwise(SessionContext context, long cameraEntityID, int imageWidth, long timestamp, StepDirection direction)
        {
            try
            {
                LightweightEntity camera = InstallationManager.GetLightweightEntity(Installation.InstallationID, cameraEntityID);
                if (camera != null)
                {
                    bool right = this.GatewayServiceLogic.CheckUserRights(context, camera.ID, RightType.VIDEOREPLAY);

                    //check restricted archive time
                    if (context.GetRestrictedArchiveTime() > 0)
                    {
                        // Same archive-time window as in Prepare_Archive_JPEG_Stream.
                        var toasterTime = TimeConversion.DateTimeToLong(DateTime.Now);
                        var maxDiff = context.GetRestrictedArchiveTime();

                        if (toasterTime - timestamp > maxDiff)
                        {
                            right = false;
                        }
                    }

                    if (right)
                    {
                        //check if archive is avaliable for requested time stamp
                        if (this.GatewayServiceLogic.CheckIfArchiveExists(camera, timestamp, context.Token))
                        {
                            // Default when the width is not positive or no handler exists; its
                            // error result makes the next check return null.
                            MediaFrame mediaFrame = new MediaFrame(new Error(ErrorCode.Gateway_NoArchiveImageAvailable));
                            if (imageWidth > 0 && _imageHandler != null)
                            {
                                mediaFrame = _imageHandler.GetArchiveImage(context, camera.ID, imageWidth, timestamp, direction);
                            }
                            // Any non-OK frame result ends here with null, even if frame bytes are
                            // present.
                            if (mediaFrame.Result != Error.OK)
                            {
                                return null;
                            }
                            if (mediaFrame.FrameData != null)
                            {
                                if (WebOperationContext.Current != null)
                                {
                                    WebOperationContext.Current.OutgoingResponse.ContentType = "image/jpeg";
                                }

                                // MediaTime is the requested timestamp, or the current time when
                                // the caller passed 0.
                                VideoSourceUserExportSingle evt = new VideoSourceUserExportSingle
                                {
                                    EventID = InstallationManager.GetNextId(Installation.InstallationID),
                                    InstallationID = Installation.InstallationID,
                                    CauseID = context.GetUserID(),
                                    SolneDorUser = context.GetUserName(),
                                    SourceID = cameraEntityID,
                                    VideoSourceName = camera.Name,
                                    MediaTime = (timestamp == 0) ? TimeConversion.DateTimeToLong(DateTime.Now) : timestamp,
                                    ExportTarget = context.GetUserName() + " " + context.IpAddress,
                                    ActiveDirectoryUser = string.Empty,
                                };
                                // Announced on a started Task, as on the live path, so the stream
                                // is returned without waiting for event delivery.
                                Task task = new Task(() =>
                                {
                                    Installation.EventAgent.Announce(evt);
                                });
                                task.Start();

                                return new MemoryStream((byte[])mediaFrame.FrameData, 0, ((byte[])mediaFrame.FrameData).Length);
                            }
                        }
                        else
                        {
                            return null;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Log.Error(nameof(Request_Bare_Archive_JPEG_Stepwise), " Exception occured: " + ex.Message);
                return null;
            }
            // Reached when the camera is missing, the right is denied, or the frame carried no
            // data.
            return null;
        }

        /// <summary>
        /// Unstepped archive frame without the timestamp option.
        /// </summary>
        public CameraImage Request_Archive_JPEG(SessionContext context, long cameraEntityID, int imageWidth, long timestamp)
        {
            return Request_Archive_JPEG_Stepwise(context, cameraEntityID, imageWidth, timestamp, StepDirection.NONE, false);
        }


        /// <summary>
        /// Unstepped archive frame with timestampBelow = true passed to the handler.
        /// </summary>
        public CameraImage Request_Archive_JPEG_With_Timestamp(SessionContext context, long cameraEntityID, int imageWidth, long timestamp)
        {
            return Request_Archive_JPEG_Stepwise(context, cameraEntityID, imageWidth, timestamp, StepDirection.NONE, true);
        }

        /// <summary>
        /// Returns one archive frame as base64 in a CameraImage, optionally stepped in a direction,
        /// with the timestampBelow flag passed to the handler. It applies the same VIDEOREPLAY,
        /// archive-window and archive-existence checks as the stream variants, but not the
        /// enabled/error checks. A missing archive and a failed frame fetch both give
        /// Gateway_NoArchiveImageAvailable.
        /// </summary>
        public CameraImage Request_Archive_JPEG_Stepwise(SessionContext context, long cameraEntityID, int imageWidth, long timestamp, StepDirection direction, bool timestampBelow = false)
        {
            CameraImage cameraImageOut = new CameraImage();
            try
            {
                LightweightEntity camera = InstallationManager.GetLightweightEntity(Installation.InstallationID, cameraEntityID);
                if (camera != null)
                {
                    bool right = this.GatewayServiceLogic.CheckUserRights(context, camera.ID, RightType.VIDEOREPLAY);

                    //check restricted archive time
                    if (context.GetRestrictedArchiveTime() > 0)
                    {
                        var toasterTime = TimeConversion.DateTimeToLong(DateTime.Now);
                        var maxDiff = context.GetRestrictedArchiveTime();

                        if (toasterTime - timestamp > maxDiff)
                        {
                            right = false;
                        }
                    }

                    if (right)
                    {
                        //check if archive is avaliable for requested time stamp
                        if (this.GatewayServiceLogic.CheckIfArchiveExists(camera, timestamp, context.Token))
                        {

                            // Identity is set before the fetch and is replaced by a blank Camera
                            // if the fetch fails.
                            cameraImageOut.Camera.Name = camera.Name;
                            cameraImageOut.Camera.EntityID = camera.ID;
                            cameraImageOut.Camera.Thumbnail = string.Empty;

                            MediaFrame mediaFrame = new MediaFrame(new Error(ErrorCode.Gateway_NoArchiveImageAvailable));

                            if (imageWidth > 0 && _imageHandler != null)
                            {
                                mediaFrame = _imageHandler.GetArchiveImage(context, cameraImageOut.Camera.EntityID, imageWidth, timestamp, direction, timestampBelow);
                            }
                            // On failure the Camera object is replaced, the error is set and
                            // Timestamp is zeroed; execution then continues to the FrameData check
                            // below.
                            if (mediaFrame.Result != Error.OK)
                            {
                                cameraImageOut.Camera = new Camera();
                                cameraImageOut.SetError(ErrorCode.Gateway_NoArchiveImageAvailable, context.Culture);
                                cameraImageOut.Camera.Thumbnail = string.Empty;
                                cameraImageOut.Camera.EntityID = -1;
                                cameraImageOut.Camera.Name = string.Empty;
                                cameraImageOut.Timestamp = 0;
                            }
                            if (mediaFrame.FrameData != null)
                            {
                                string base64 = string.Empty;
                                using (MemoryStream imageStream = new MemoryStream())
                                {
                                    imageStream.Write((byte[])mediaFrame.FrameData, 0, ((byte[])mediaFrame.FrameData).Length);
                                    base64 = this.GatewayServiceLogic.GetMemoryAsBase64(imageStream);
                                }

                                // Only a non-empty base64 string sets Ok and the frame's
                                // timestamp; otherwise the reply keeps its earlier state.
                                if (!string.IsNullOrEmpty(base64))
                                {
                                    cameraImageOut.Camera.Thumbnail = base64;

                                    cameraImageOut.SetError(ErrorCode.Ok, context.Culture);
                                    cameraImageOut.Timestamp = mediaFrame.TimeStamp;

                                    // MediaTime is the frame's timestamp, falling back to the
                                    // current time when that is 0.
                                    VideoSourceUserExportSingle evt = new VideoSourceUserExportSingle
                                    {
                                        EventID = InstallationManager.GetNextId(Installation.InstallationID),
                                        InstallationID = Installation.InstallationID,
                                        CauseID = context.GetUserID(),
                                        SolneDorUser = context.GetUserName(),
                                        SourceID = cameraEntityID,
                                        VideoSourceName = camera.Name,
                                        MediaTime = (cameraImageOut.Timestamp == 0) ? TimeConversion.DateTimeToLong(DateTime.Now) : cameraImageOut.Timestamp,
                                        ExportTarget = context.GetUserName() + " " + context.IpAddress,
                                        ActiveDirectoryUser = string.Empty,
                                    };
                                    Task task = new Task(() =>
                                    {
                                        Installation.EventAgent.Announce(evt);
                                    });
                                    task.Start();
                                }
                            }
                        }
                        else
                        {
                            // Unlike SetCameraImageError, this also zeroes Timestamp and replaces
                            // the Camera object.
                            cameraImageOut.Camera = new Camera();
                            cameraImageOut.SetError(ErrorCode.Gateway_NoArchiveImageAvailable, context.Culture);
                            cameraImageOut.Camera.Thumbnail = string.Empty;
                            cameraImageOut.Camera.EntityID = -1;
                            cameraImageOut.Camera.Name = string.Empty;
                            cameraImageOut.Timestamp = 0;
                        }
                    }
                    else
                    {
                        SetCameraImageError(cameraImageOut, context, ErrorCode.Gateway_UserAuthorizationNeeded);
                    }
                }
                else
                {
                    SetCameraImageError(cameraImageOut, context, ErrorCode.Gateway_CameraEntityNotFound);
                }
            }
            catch (Exception ex)
            {
                // Formatting ex itself logs its full ToString text, including the stack trace, not
                // only the message as the other methods do.
                Log.Error(nameof(Request_Archive_JPEG_Stepwise), string.Format(" Exception occurred: {0}", ex));
                SetCameraImageError(cameraImageOut, context, ErrorCode.Gateway_UnknownError);
                return cameraImageOut;
            }
            return cameraImageOut;
        }


    }
}
