/*
 * Runs one transcoding gateway channel. When the configured TranscodingState becomes 1, it binds a
 * free local TCP port and starts a camera stream into a TranscodingStream, either live or from an
 * archive position. It tears everything down when the channel is disabled, fails or stalls. A
 * timer-driven watchdog compares TranscodingState across ticks to detect a stuck startup or
 * missing frames, and then calls ReleaseChannel. Separately, InitTranscodingChannelInternal builds
 * a render facade that decodes and re-encodes frames. TransCodeFrames then pushes a batch into it
 * and collects the output, delivered through OnNewTranscodedFrame into TranscodedFrames.
 * TranscodingParameters must be set before either of those two is called.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using SolneDor.Base;
using SolneDor.DataAccess;
using SolneDor.BusinessLogic;
using SolneDor.BusinessLogic.HeavyweightEntities;
using SolneDor.Media;
using SolneDor.Media.Transcoding;

namespace SolneDor.VersatileApplicationBase
{
    /// <summary>
    /// Channel settings are read through DeviceConfig cast to
    /// TransCodingGatewayChannelSolneDorEntity, and most members use that cast through
    /// TranscodingGatewayChannel without a null check.
    /// </summary>
    public class ExtensionDeviceTransgate : ExtensionDevice
    {
        #region Overridables
        /// <summary>
        /// Prefix for log lines; derived devices can override it to label their own entries.
        /// </summary>
        protected virtual string GetName()
        {            
            return "[ExtensionDeviceTransgate]";
        }
        #endregion

        #region Constants
        private const string CLASS_NAME = "ExtensionDeviceTransgate";
        /// <summary>
        /// Bound in milliseconds on the wait for MediaAgent.Connected, checked after each 300 ms
        /// sleep: after 33 sleeps the total is 9900 and the wait continues, while the 34th sleep
        /// reaches 10200 and aborts.
        /// </summary>
        const int MAXIMUM_FRAME_WAIT_TIME = 10000; //10 Seconds
        /// <summary>
        /// Bound in milliseconds on waiting for transcoded output in TransCodeFrames, polled in 10
        /// ms steps, so it gives up after 201 sleeps (2010 ms).
        /// </summary>
        const int TRANSCODING_TIMEOUT = 2000; //2 Seconds
        #endregion

        #region Fields
        /// <summary>
        /// Watchdog timer created in InitCamForService; it fires TriggerReset2 first after 20 s and
        /// then every 15 s.
        /// </summary>
        Timer MyResetTimer2;
        /// <summary>
        /// TranscodingState seen on the previous watchdog tick; the watchdog acts only when the
        /// state has not changed since then, and EntityChanged resets it to -1 to restart that
        /// comparison.
        /// </summary>
        long LastState = -1;
        /// <summary>
        /// State seen by the last EntityChanged, so a start happens only on a transition into state
        /// 1; release paths also set it to the 0 they write.
        /// </summary>
        long LastTranscodingState = -1;

        /// <summary>
        /// Stream fed by the camera object; it is rebuilt on each start and calls ReleaseChannel
        /// through DisableChannelAction.
        /// </summary>
        TranscodingStream TranscodingStream;
        object LockObject = new object();
        /// <summary>
        /// Updated per input frame in TransCodeFrames and overwritten from the camera's last image
        /// time by the watchdog, which releases the channel once it is more than 60 s old.
        /// </summary>
        DateTime LastTranscodedFrameTime;
        /// <summary>
        /// Its MediaCodec, VideoHeight, Quality and Framerate configure the facade, and Framerate
        /// is also the divisor for frame spacing in OnNewTranscodedFrame.
        /// </summary>
        internal SetTranscodingStreamParameterReq TranscodingParameters;

        RenderFacadeImpl TranscodingRenderFacade;
        object TranscodingRenderFacadeLock= new object();
        /// <summary>
        /// Output collector filled by OnNewTranscodedFrame and cleared at the start of each
        /// TransCodeFrames call. TransCodeFrames returns this same instance, so its content lasts
        /// only until the next call.
        /// </summary>
        List<TranscodingContentFrame> TranscodedFrames = new List<TranscodingContentFrame>();

        
        /// <summary>
        /// Most recent frame delivered by the facade callback; TransCodeFrames polls it to know
        /// when its last input frame has come back.
        /// </summary>
        MediaFrame TempFrame;
        #endregion
        #region Constructor
        public ExtensionDeviceTransgate(long id, Guid installationID) : base(id, true, installationID)
        {
            GetConfig();
            // MinValue marks that no frame has been transcoded yet.
            LastTranscodedFrameTime = DateTime.MinValue;
        }
        #endregion

        #region Overrides
        /// <summary>
        /// Only starts the watchdog; the stream itself is started from EntityChanged when the
        /// channel's state becomes 1.
        /// </summary>
        public override void InitCamForService()
        {            
            MyResetTimer2 = new Timer(TriggerReset2);            
            MyResetTimer2.Change(20000, 15000);
        }

        public override void EntityChanged()
        {
            base.EntityChanged();
            
            LastState = -1;
            // Keeps the start-or-release decision and the LastTranscodingState update together, so
            // overlapping change notifications run these steps one at a time.
            lock (LockObject)
            {
                TransCodingGatewayChannelSolneDorEntity transCodingGatewayChannelEntity = DeviceConfig as TransCodingGatewayChannelSolneDorEntity;
                if (transCodingGatewayChannelEntity != null)
                {
                  if (transCodingGatewayChannelEntity.ChannelEnabled)
                    {
                        // Comparing with LastTranscodingState stops repeated notifications that
                        // still carry state 1 from restarting a running stream.
                        if ((transCodingGatewayChannelEntity.TranscodingState == 1) && (transCodingGatewayChannelEntity.TranscodingState != LastTranscodingState))
                        {
                            InternalInitCam4Service();
                        }
                    }
                    else
                    {
                        // A disabled channel is torn down here only once its AllocatorID is -1.
                        if (transCodingGatewayChannelEntity.AllocatorID == -1)
                        {
                            ReleaseChannel();
                        }
                    }
                    LastTranscodingState = transCodingGatewayChannelEntity.TranscodingState;
                }
            }

            // A disabled device disposes itself entirely, which also writes the channel back as
            // disabled.
            if (!DeviceConfig.Enabled)
            {
                Dispose();
            }
        }
        /// <summary>
        /// Only reloads configuration; unlike EntityChanged, it neither starts nor releases the
        /// channel.
        /// </summary>
        public void EntityStatusChanged()
        {
            GetConfig();
        }
      
        protected virtual DeviceDefinition GetDeviceDefinition(VideoSourceEntity videoSource)
        {
            return DeviceDefinitionHelper.GetVideoServerDeviceDefinition(videoSource);
        }
        protected virtual MethodResult<HeavyweightEntity> GetCameraEntity(long id)
        {
            return this.EntityAgent.GetHeavyweightEntityByID<HeavyweightEntity>(id);
        }
        /// <summary>
        /// Writes the channel back as disabled and unallocated first, then stops the camera,
        /// listener and render facade, then the watchdog, and finally the base device.
        /// </summary>
        public override void Dispose()
        {
            // The channel is written back only if it is still enabled or allocated, which avoids a
            // redundant SetEntity.
            if ((TranscodingGatewayChannel.ChannelEnabled) || (TranscodingGatewayChannel.AllocatorID != -1))
            {
                DeviceLog.Info("Setting Channel Enabled to false (1) TranscodingGatewayChannelID:" + TranscodingGatewayChannel.ID);
                TranscodingGatewayChannel.ChannelEnabled = false;
                TranscodingGatewayChannel.TranscodingState = 0;
                LastTranscodingState = TranscodingGatewayChannel.TranscodingState;
                TranscodingGatewayChannel.AllocatorID = -1;                                
                this.EntityAgent.SetEntity(TranscodingGatewayChannel);
            }          
            lock (CameraGridObjectLock)
            {
                if (this.CameraGridObject != null)
                {
                    this.CameraGridObject.Stop(TranscodingGatewayChannel.UserID);
                    this.CameraGridObject.Dispose();
                    this.CameraGridObject = null;
                }
            }
            if (TranscodingStream != null)
            {
                TranscodingStream.StopListener();
                TranscodingStream = null;
            }
            lock (TranscodingRenderFacadeLock)
            {
                if (TranscodingRenderFacade != null)
                {
                    TranscodingRenderFacade.Dispose();
                    TranscodingRenderFacade = null;
                }
            }
            if (MyResetTimer2 != null)
            {
                MyResetTimer2.Dispose();
                MyResetTimer2 = null;
            }
            base.Dispose();
        }
        #endregion

        #region Methods

        /// <summary>
        /// Builds a fresh stream for the current configuration. Any previous stream and camera
        /// object are stopped first, so calling this again is a restart. Exceptions are logged and
        /// passed to TriggerReset.
        /// </summary>
        private void InternalInitCam4Service()
        {
            if (TranscodingStream != null)
            {
                TranscodingStream.StopListener();
                TranscodingStream = null;
            }

            lock (CameraGridObjectLock)
            {
                if (CameraGridObject != null)
                {
                    CameraGridObject.Stop(TranscodingGatewayChannel.UserID);
                    CameraGridObject.Dispose();
                    CameraGridObject = null;
                }
            }
            // A missing camera leaves the try body without effect, so nothing starts and nothing
            // is released.
            HeavyweightEntity camera = GetCameraEntity(DeviceConfig.CameraID).ReturnValue;
            
            try
            {
                if (camera != null)
                {
                 
                    DeviceLog.Info(GetName() + " TranscodingGatewayChannelID:" + TranscodingGatewayChannel.ID + " Starting new Channel with Camera ID: " + camera.ID +
                                  " Streaming Mode: " + TranscodingGatewayChannel.StreamingMode);

                    // Every mode other than low quality, including archive and live, requests the
                    // high-quality stream.
                    if (TranscodingGatewayChannel.StreamingMode == ConfigConstants.TRANSCODING_STREAM_MODE_LOW)
                    {
                        this.RequestedStreamType = StreamMode.LOW_QUALITY;
                    }
                    else
                    {
                        this.RequestedStreamType = StreamMode.HIGH_QUALITY;
                    }
                   
                    try
                    { 
                        var profile = InstallationManager.GetInstance().GetUserProfile(MyInstallationGuid, TranscodingGatewayChannel.UserID);

                        // An enabled personal profile wins; otherwise the first matching enabled
                        // group profile is used.
                        if (profile == null || !profile.Enabled )
                        {
                            profile = GetCorrespondingGroupProfile();
                        }


                        if (profile != null)
                        {
                            if (this.RequestedStreamType == StreamMode.LOW_QUALITY)
                            {
                                // Low quality caps the frame rate at the profile's normal rate;
                                // for example, a channel rate of 25 with FpsNormal 10 becomes 10.
                                TranscodingGatewayChannel.CameraFPS = Math.Min(profile.FpsNormal, TranscodingGatewayChannel.CameraFPS);
                            }

                            TranscodingGatewayChannel.VideoClassification = profile.VideoClassificationNormal;
                        }
                    }
                    catch
                    {                                         
                        // Failures here, including exceptions thrown by
                        // GetCorrespondingGroupProfile, are only logged, and startup continues
                        // with the channel's existing VideoClassification.
                        DeviceLog.Error(" TranscodingGatewayChannelID:" + TranscodingGatewayChannel.ID + " Error getting UserProfile to read VideoClassification");                              
                    }
                    
                    CameraGridObject = new CameraGridObjectImpl(camera, this.RequestedStreamType, TranscodingGatewayChannel.VideoClassification);

                    string host;
                    int port;
                    // The gateway's host is resolved from REID; that host is the IP the listener
                    // binds to and the address published for the stream.
                    MethodResult<LocateServiceResult> p2 = EntityAgent.LocateService(TranscodingGatewayChannel.REID);
                    ResultExtensions.Set(out host, out port, p2);

                    RuntimeTranscondingGateway myReConfigEntity;
                    MethodResult<RuntimeTranscondingGateway> result = EntityAgent.GetHeavyweightEntityByID<RuntimeTranscondingGateway>(TranscodingGatewayChannel.REID);
                    ResultExtensions.Set(out myReConfigEntity, result);

                    // Binds the first free port in the gateway's configured RTSP range.
                    TcpListener myTCPListener = FindNextRTSPPort(myReConfigEntity, host);
                    if (myTCPListener == null)
                    {
                        DeviceLog.Error(" TranscodingGatewayChannelID:" + TranscodingGatewayChannel.ID + " No free RTSP port to start this channel.");

                        // With no free port, TriggerReset releases the channel unless it is
                        // already in state 5.
                        TriggerReset();
                        return;
                    }

                    TranscodingGatewayChannel.Tcplistener = myTCPListener;
                    // The port is the text after the last colon of the endpoint; for example, an
                    // endpoint ending in ":8554" gives 8554.
                    long port2 = Convert.ToInt64(myTCPListener.LocalEndpoint.ToString().Substring(myTCPListener.LocalEndpoint.ToString().LastIndexOf(":") + 1));
                    TranscodingGatewayChannel.TranscodingStreamSourcePort = port2;
                    TranscodingGatewayChannel.TranscodingStreamSourceIP = host;
                    
                    TranscodingStream = new TranscodingStream(TranscodingGatewayChannel);
                    TranscodingStream.DisableChannelAction = ReleaseChannel; 
                    // The camera object receives the new stream before Init, so its frames have a
                    // target.
                    this.CameraGridObject.TranscodingStream = TranscodingStream;

                    Error result2;
                    if ((result2 = this.CameraGridObject.Init()) != Error.OK)
                    {
                        DeviceLog.Error(" TranscodingGatewayChannelID:" + TranscodingGatewayChannel.ID + " Error initialising Decoder4ServiceObject: " + result2);
                        // Returns leaving the listener and stream in place.
                        return;
                    }
                    
                    if (TranscodingGatewayChannel.StreamingMode == ConfigConstants.TRANSCODING_STREAM_MODE_ARCHIVE)
                    {
                        // FastAsPossible waits for the camera connection and then jumps to the
                        // timestamp with false; the other archive path calls ArchiveGoTo with
                        // true.
                        if (TranscodingGatewayChannel.FastAsPossible)
                        {
                            long timeout = 0;
                            DeviceLog.Info(" TranscodingGatewayChannelID:" + TranscodingGatewayChannel.ID + " ExtensionDeviceTransgate: FastAsPossible:  Wait for camera start");

                            DeviceLog.Warn(" TranscodingGatewayChannelID:" + TranscodingGatewayChannel.ID + " ExtensionDeviceTransgate Waiting for Camera initialization. Current State:" + this.CameraGridObject.MediaAgent.State + " Connected:" + this.CameraGridObject.MediaAgent.Connected);
                            while (!this.CameraGridObject.MediaAgent.Connected)
                            {
                                Thread.Sleep(300);
                                timeout += 300;
                                DeviceLog.Info(" TranscodingGatewayChannelID:" + TranscodingGatewayChannel.ID + " Waiting for Camera initialization. Current State:" + this.CameraGridObject.MediaAgent.State + " Connected:" + this.CameraGridObject.MediaAgent.Connected);
                                if (timeout > MAXIMUM_FRAME_WAIT_TIME)
                                {
                                    //Error, Abort the modification
                                    DeviceLog.Error(" TranscodingGatewayChannelID:" + TranscodingGatewayChannel.ID + " ExtensionDeviceTransgate: TIMEOUT waiting for Camera initialization. Abort with Error to user. Current State:" + this.CameraGridObject.MediaAgent.State + " Connected:" + this.CameraGridObject.MediaAgent.Connected);
                                    
                                    // Returns with the camera object and listener still set up.
                                    return;
                                }
                            }
                            ErrorCode jumpErrorcode = this.ArchiveGoTo(TranscodingGatewayChannel.ArchiveTimestamp, false, TranscodingGatewayChannel.UserID);
                            if (jumpErrorcode == ErrorCode.OK)
                            {
                                DeviceLog.Info(GetName() + " TranscodingGatewayChannelID:" + TranscodingGatewayChannel.ID + " Jumping to Archive Position at " + TimeConversion.LongToDateTime(TranscodingGatewayChannel.ArchiveTimestamp));
                            }
                            else
                            {
                                DeviceLog.Error(" TranscodingGatewayChannelID:" + TranscodingGatewayChannel.ID + " Error jumping to Archive Position for Transcoding Preparation: " + jumpErrorcode);
                            }

                   
                        }
                        else
                        {
                            Range range = null;
                         
                            long alarmID = TranscodingGatewayChannel.AlarmID;
                            // An alarm ID of -1 means no alarm, so no range is looked up.
                            if (alarmID != -1)
                            {
                                MediaSourceAgent myMediaReadAgent = new MediaSourceAgent(this.MyInstallationGuid, TranscodingGatewayChannel.CameraID);                               
                                range = myMediaReadAgent.GetAlarmRange(TranscodingGatewayChannel.ArchiveTimestamp).ReturnValue;
                            }

                            // When an alarm range is found, playback starts at its start rather
                            // than at ArchiveTimestamp.
                            if (range != null)
                            {
                                ErrorCode jumpErrorcode2 = this.ArchiveGoTo(range.Start, true, TranscodingGatewayChannel.UserID);
                                if (jumpErrorcode2 == ErrorCode.OK)
                                {
                                    DeviceLog.Info(GetName() + " TranscodingGatewayChannelID:" + TranscodingGatewayChannel.ID + " Jumping to Archive Position at " + TimeConversion.LongToDateTime(range.Start));
                                }
                                else
                                {
                                    DeviceLog.Error(" TranscodingGatewayChannelID:" + TranscodingGatewayChannel.ID + " Error jumping to Archive Position for Transcoding Preparation: " + jumpErrorcode2);
                                }
                            }
                            else
                            {
                                ErrorCode playErrorcode2 = this.ArchiveGoTo(TranscodingGatewayChannel.ArchiveTimestamp, true, TranscodingGatewayChannel.UserID);
                                if (playErrorcode2 == ErrorCode.OK)
                                {
                                    DeviceLog.Info(GetName() + " TranscodingGatewayChannelID:" + TranscodingGatewayChannel.ID + " Starting Archive Playback at " + TimeConversion.LongToDateTime(TranscodingGatewayChannel.ArchiveTimestamp));
                                }
                                else
                                {
                                    DeviceLog.Error(" TranscodingGatewayChannelID:" + TranscodingGatewayChannel.ID + " Error starting Archive Playback for Transcoding: " + playErrorcode2);
                                }
                            }
                        }
                    }
                    else if (TranscodingGatewayChannel.StreamingMode == ConfigConstants.TRANSCODING_STREAM_MODE_LIVE)
                    {
                        // Modes other than archive and live start no playback after Init.
                        this.CameraGridObject.Play();
                    }
                }                
            }
            catch (Exception ex)
            {
                DeviceLog.Error(GetName() + ex.Message + "\n" + ex.StackTrace);  
                TriggerReset();                              
            }
        }
        /// <summary>
        /// Passed to the render facade as its error callback; reported errors have no effect here.
        /// </summary>
        protected void OnError(ErrorState errorState)
        {
        }
        /// <summary>
        /// Prepares the render facade for the camera in TranscodingParameters. It returns the
        /// lookup's error code, MISSING_REFERENCE when the entity is not a video source, and
        /// otherwise OK.
        /// </summary>
        internal ErrorCode InitTranscodingChannelInternal()
        {
            var cameraEntity = GetCameraEntity(TranscodingParameters.CameraEntityID);
            if (cameraEntity.Result != Error.OK)
                return cameraEntity.Result.Code;
            VideoSourceEntity videoSource =  cameraEntity.ReturnValue as VideoSourceEntity;
            if (videoSource == null)
                return ErrorCode.MISSING_REFERENCE;

            DeviceDefinition deviceDefinition = GetDeviceDefinition(videoSource);
            bool needsRenderFacadeUpdate = false;
            // The flag is set when the existing facade already serves an equal video source,
            // compared without children; in that case the facade is kept rather than rebuilt.
            if (this.TranscodingRenderFacade != null && this.TranscodingRenderFacade.VideoSourceEntity != null
                && this.TranscodingRenderFacade.VideoSourceEntity.ToVMSEntity().EqualsWithoutChildren(
                videoSource.ToVMSEntity()))
            {
                needsRenderFacadeUpdate = true;
            }

            if (!needsRenderFacadeUpdate)
            {
                lock (TranscodingRenderFacadeLock)
                {
                    if (TranscodingRenderFacade != null)
                    {
                        TranscodingRenderFacade.Dispose();
                        TranscodingRenderFacade = null;
                    }
                }
                // The replacement facade is created and initialised outside the lock that guarded
                // disposal of the old one.
                TranscodingRenderFacade = new RenderFacadeImpl(new VsPrivacyMask(), OnError, null);
                TranscodingRenderFacade.Init(videoSource, deviceDefinition, StreamMode.HIGH_QUALITY);
            }

            FrameType frameType = FrameType.STREAM_MEDIA_FORMAT_H264;
            // The default and the only listed case (10) are both H264, so every codec value gives
            // H264.
            switch (TranscodingParameters.MediaCodec)
            {
                case 10:
                    frameType = FrameType.STREAM_MEDIA_FORMAT_H264;
                    break;
            }

            MediaFrameTargetFormat targetFormat = new MediaFrameTargetFormat(frameType, -1, TranscodingParameters.VideoHeight, TranscodingParameters.Quality);
            targetFormat.Resize = true;
            targetFormat.Enabled = true;
            targetFormat.TargetFrameRate = TranscodingParameters.Framerate;

            // Deregistering first keeps a reused facade from getting the handler registered twice.
            TranscodingRenderFacade.DeregisterForDecodedFrames(OnNewTranscodedFrame);
            TranscodingRenderFacade.RegisterForDecodedFrames(OnNewTranscodedFrame, targetFormat);
            return ErrorCode.OK;
        }

        /// <summary>
        /// Feeds each parseable video frame of the batch to the facade. It then waits until the
        /// callback returns the last fed timestamp, reports a frame-rate skip, or 2 s pass, and
        /// returns the collected frames. It returns null when no facade exists.
        /// </summary>
        internal List<TranscodingContentFrame> TransCodeFrames(List<TranscodingContentFrame> frames)
        {
            DeviceLog.Debug("TransCodeFrames", frames.Count + " received frames for transcoding");
            // State 5 stops TriggerReset from releasing and keeps the watchdog out of its
            // startup-timeout branch.
            TranscodingGatewayChannel.TranscodingState = 5;
            LastTranscodingState = TranscodingGatewayChannel.TranscodingState;
            TranscodedFrames.Clear();
            List<TranscodingContentFrame> resultFrames = null;
            lock (TranscodingRenderFacadeLock)
            {
                if (TranscodingRenderFacade != null)
                {
                    resultFrames = new List<TranscodingContentFrame>();
                    // Timestamp of the last parsed video frame. If none parses, it stays 0 and the
                    // wait ends only by a skip or the timeout.
                    long StreamedVideoFrameTime = 0;

                    foreach (TranscodingContentFrame frame in frames)
                    {
                        LastTranscodedFrameTime = DateTime.Now;

                        //we need a new frame for each iteration because it is returned by reference
                        //so its content would be overwritten before completely send.
                        TempFrame.Result = Error.OK;
                        TempFrame.FrameData = null;
                        MediaFrame newMediaFrame = new MediaFrame(frame.FrameData,
                            frame.StartTimestamp, (FrameType)frame.MediaType, Error.OK);
                        newMediaFrame.Continue = true;

                        // Non-video frames are dropped and are not sent to the facade.
                        if (newMediaFrame.IsVideoFrame)
                        {
                            if (MediaFrameParser.ParseMediaFrameHeader(ref newMediaFrame))
                            {
                                StreamedVideoFrameTime = newMediaFrame.TimeStamp;
                                TranscodingRenderFacade.OnNewMediaFrame(newMediaFrame);
                            }
                            else
                            {
                                DeviceLog.Error("TransCodeFrames", "Frame could no be parsed");
                            }

                        }
                    }
                    int elapsedWaitTime = 0;
                    // For example, with a batch whose last video timestamp is 4000, the loop ends
                    // when a frame stamped 4000 arrives. Output with earlier timestamps keeps it
                    // waiting, up to the 2 s limit, which sets REQUEST_ABORTED.
                    while (TempFrame.FrameData == null || TempFrame.TimeStamp != StreamedVideoFrameTime)
                    {
                        if (TempFrame.Result.Code == ErrorCode.TRANSCODING_SKIPPED_AS_TARGET_FAME_RATE_NOT_TIMELY)
                            break;
                        Thread.Sleep(10);
                        elapsedWaitTime += 10;
                        if (elapsedWaitTime > TRANSCODING_TIMEOUT)
                        {
                            TempFrame.Result = new Error(ErrorCode.REQUEST_ABORTED);
                            break;
                        }
                    }
                    // The caller gets the field itself, not a copy.
                    resultFrames = TranscodedFrames;
                }
            }
            return resultFrames;
        }
        /// <summary>
        /// Returns the enabled profile of the first group, in list order, that contains the
        /// channel's user and whose profile is found and enabled. It throws when the group list or
        /// a profile lookup fails, and returns null when no group matches.
        /// </summary>
        private SolneDor.BusinessLogic.HeavyweightEntities.Profile GetCorrespondingGroupProfile()
        {
            Profile profile = null;

            var groupsResult = InstallationManager.GetHeavyweightEntitiesByType<Group>(EntityType.GROUP);

            if (!groupsResult.IsOK())
            {
                throw new Exception("Cannot get list of groups");
            }

            foreach (Group group in groupsResult.ReturnValue)
            {                
                if (group.Users.Contains(TranscodingGatewayChannel.UserID))
                {
                    var profileResult = this.EntityAgent.GetHeavyweightEntityByID<Profile>(group.ProfileID, SolneDor.Base.VmsTimeout.Profile);

                    if (!profileResult.IsOK())
                    {
                        throw new Exception("Cannot get profile");
                    }

                    if(profileResult.ReturnValue != null && profileResult.ReturnValue.Enabled)
                        return profileResult.ReturnValue;                                                          
                }
            }            

            return profile;
        }
        /// <summary>
        /// Facade callback. Every frame is stored in TempFrame first, so TransCodeFrames sees it
        /// even when it is not collected.
        /// </summary>
        private void OnNewTranscodedFrame(MediaFrame newMediaFrame)
        {
            TempFrame = newMediaFrame;
            //if aborted, return
            if (TempFrame.Result.Code == ErrorCode.REQUEST_ABORTED)
                return;

            //if Skipped, just return
            if(TempFrame.Result.Code == ErrorCode.TRANSCODING_SKIPPED_AS_TARGET_FAME_RATE_NOT_TIMELY)
                return;

            //check if the framerate is reached with the added frame and skip if not.
            //target framerate is microseconds between frames
            if (TranscodedFrames.Count > 0 && TempFrame.TimeStamp - TranscodedFrames[TranscodedFrames.Count - 1].StartTimestamp < (1000 * 1000) / TranscodingParameters.Framerate)
            {
                return;
            }

            TranscodedFrames.Add(new TranscodingContentFrame(TempFrame));
        }

        /// <summary>
        /// Stops the stream, camera object and facade, then writes the channel back as disabled
        /// with state 0 and AllocatorID -1. Unlike Dispose, it leaves the watchdog timer and the
        /// base device running.
        /// </summary>
        private void ReleaseChannel()
        {

            if (TranscodingStream != null)
            {             
                TranscodingStream.StopListener();
                TranscodingStream = null;
            }

            lock (CameraGridObjectLock)
            {
                if (CameraGridObject != null)
                {
                    CameraGridObject.Stop(TranscodingGatewayChannel.UserID);
                    CameraGridObject.Dispose();
                    CameraGridObject = null;
                }
            }

            lock(TranscodingRenderFacadeLock)
            {
                if (TranscodingRenderFacade != null)
                {
                   TranscodingRenderFacade.Dispose();
                   TranscodingRenderFacade = null;
                }
            }
                        
            if (TranscodingGatewayChannel.ChannelEnabled || TranscodingGatewayChannel.AllocatorID != -1)
            {
                DeviceLog.Info("Setting Channel Enabled to false (2) TranscodingGatewayChannelID:" + TranscodingGatewayChannel.ID);
                TranscodingGatewayChannel.ChannelEnabled = false;
                TranscodingGatewayChannel.TranscodingState = 0;                
                LastTranscodingState = TranscodingGatewayChannel.TranscodingState;
                TranscodingGatewayChannel.AllocatorID = -1;               
                this.EntityAgent.SetEntity(TranscodingGatewayChannel);
            }   
        }

        /// <summary>
        /// Timer callback signature; the state argument is ignored.
        /// </summary>
        protected void TriggerReset2(object state)
        {
            TriggerReset2();
        }
        /// <summary>
        /// Acts only for an enabled or allocated channel whose state has not changed since the
        /// previous tick, at least 15 s earlier. Exceptions are logged so they do not escape the
        /// timer callback.
        /// </summary>
        protected void TriggerReset2()
        {
            try
            {
                if ((TranscodingGatewayChannel.ChannelEnabled) || (TranscodingGatewayChannel.AllocatorID != -1))
                {                   
                    if (TranscodingGatewayChannel.TranscodingState == LastState)
                    {
                        // Still unallocated and not in state 5 after a whole tick means startup
                        // stalled.
                        if ((TranscodingGatewayChannel.TranscodingState != 5) && (TranscodingGatewayChannel.AllocatorID == -1))
                        {
                            DeviceLog.Error(" TranscodingGatewayChannelID:" + TranscodingGatewayChannel.ID + " Error, Transcoding Channel Startup Timeout");                          
                            ReleaseChannel();
                         
                            return;
                        }
                        else if (TranscodingGatewayChannel.AllocatorID != -1)
                        {
                            if (this.CameraGridObject != null)
                            {
                                LastTranscodedFrameTime = this.CameraGridObject.LastImageRealtime;
                            }                            
                            if (DateTime.Now - LastTranscodedFrameTime > new TimeSpan(0, 0, 60))
                            {
                                DeviceLog.Error(" TranscodingGatewayChannelID:" + TranscodingGatewayChannel.ID + " Error, Transcoding Channel Timeout");
                                ReleaseChannel();
                            }
                        }
                        else if (this.CameraGridObject == null)
                        {
                            DeviceLog.Error(" TranscodingGatewayChannelID:" + TranscodingGatewayChannel.ID + " Error, Transcoding Channel Timeout");
                            ReleaseChannel();
                            
                            return;
                        }
                        else if (TranscodingStream == null || !TranscodingStream.TranscodingRunning)
                        {
                            DeviceLog.Error(" TranscodingGatewayChannelID:" + TranscodingGatewayChannel.ID + " Error, Transcoding Channel Timeout");
                            ReleaseChannel();
                            
                            return;
                        }
                    }
                }
                 
                // Skipped by the returning branches, because those have already released the
                // channel.
                LastState = TranscodingGatewayChannel.TranscodingState;
            }
            catch (Exception ex)
            {
                DeviceLog.Error("Error, Transcoding Channel Startup Timeout: " + ex.Message + " " + ex.StackTrace);
            }
        }

        /// <summary>
        /// Releases the channel unless it is in state 5, which TransCodeFrames sets.
        /// </summary>
        protected void TriggerReset()
        {  
            try
            {
                if (TranscodingGatewayChannel.TranscodingState != 5)
                {
                    DeviceLog.Error(" TranscodingGatewayChannelID:" + TranscodingGatewayChannel.ID + " Error, Resetting Transcoding Channel");
                    ReleaseChannel(); 
                }
            }
            catch (Exception ex)
            {
                DeviceLog.Error("Error, Resetting Transcoding Channel: " + ex.Message + " " + ex.StackTrace);
            }
        }
        #endregion

        #region Properties
        internal TransCodingGatewayChannelSolneDorEntity TranscodingGatewayChannel
        {
            get
            {               
                // Null when the configuration is not a transcoding channel entity.
                return DeviceConfig as TransCodingGatewayChannelSolneDorEntity;
            }
        }
        /// <summary>
        /// Tries ports from the minimum up to, but excluding, the maximum; with 8554 and 8560 it
        /// tries 8554 through 8559. It returns the first listener whose Start succeeds, already
        /// started, or null. A host that is not an IP literal throws from IPAddress.Parse outside
        /// the try.
        /// </summary>
        private TcpListener FindNextRTSPPort(RuntimeTranscondingGateway myReConfigEntity, string host)
        {
            for (long currentPort = myReConfigEntity.RTSPMinimumPort; currentPort < myReConfigEntity.RTSPMaximumPort; currentPort++)
            {
                TcpListener myTCPListener = new TcpListener(IPAddress.Parse(host), (int)currentPort);
                try
                {
                    myTCPListener.Start();
                }
                catch
                {
                    continue;
                }
                return myTCPListener;
            }

            return null;
        }
        #endregion
    }
}
