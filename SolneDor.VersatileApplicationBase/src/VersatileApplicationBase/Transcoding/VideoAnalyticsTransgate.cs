/*
 * Runs a video analytics module whose devices are transcoding gateway channels, one per registered
 * service ID. Starting the module routes four transcoding request names to SrpcCallBack.
 * AddSpecificDevice adds a device, registers its service with the entity agent and marks the
 * module running. SrpcCallBack dispatches on the request type: allocation claims the first free
 * channel by storing the requester as its allocator, parameter and frame requests act on the
 * device found by ID, and closing clears the allocator and disables the channel. Registration and
 * these handlers share the Devices list; adding, allocating and closing walk it while holding
 * Lock.
 */
namespace SolneDor.VersatileApplicationBase.Transcoding
{
    using SolneDor.BusinessLogic;
    using SolneDor.Utilities;
    using System;
    using System.Collections.Generic;
    using System.Threading;
    using SolneDor.DataAccess;
    using SolneDor.Base;

    /// <summary>
    /// Class for actual modul functionality
    /// </summary>
    public class VideoAnalyticsTransgate : VersatileApplicationBaseClass
    {
        #region Fields

        /// <summary>
        /// The logger object
        /// </summary>
        private static readonly SolneDor.Base.Logger Log = SolneDor.Base.LoggerFactory.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// The lock object
        /// </summary>
        private object Lock = new object();

        /// <summary>
        /// Channel count that are currently registering
        /// </summary>
        static int ChannelsRegistering = 0;
        #endregion Fields

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="VideoAnalyticsTransgate"/> class.
        /// </summary>
        /// <param name="configID">The config id.</param>
        /// <param name="configFactory">The config factory.</param>
        public VideoAnalyticsTransgate(int configID, IConfigFactory configFactory)
            : base(configID, configFactory)
        {
            // The entity type and device type set here identify the module, and AddSpecificDevice
            // passes DeviceType when it registers each service.
            this.ConfigID = configID;
            this.ReType = EntityType.VideoAnalysis;
            this.DeviceType = ExtensionDeviceTypes.VIDEO_ANALYTICS_TRANSGATE;
        }

        #endregion Constructors

        #region Methods

        /// <summary>
        /// Starts the video analysis modul.
        /// </summary>
        public override void StartVideoAnalysisModul()
        {
            // The base start runs first. All four transcoding names then go to SrpcCallBack, which
            // tells them apart by request type and hands any other request back to the base.
            base.StartVideoAnalysisModul();

            this.Srpcd.RegisterRequestName("AllocateTranscodingChannel", SrpcCallBack);
            this.Srpcd.RegisterRequestName("CloseTranscodingChannel", SrpcCallBack);
            this.Srpcd.RegisterRequestName("TranscodeFrames", SrpcCallBack);
            this.Srpcd.RegisterRequestName("SetTranscodingStreamParameter", SrpcCallBack);
        }

        /// <summary>
        /// Adds the specific device.
        /// </summary>
        /// <param name="req">The req.</param>
        protected override void AddSpecificDevice(SrpcRequestObject req)
        {
            // The counter is static, so the wait covers registrations across all instances,
            // checked in 100 ms steps. With 10 registrations in flight a new call still proceeds
            // and raises the count to 11; with 11 in flight, further calls sleep until one
            // finishes.
            while (ChannelsRegistering > 10)  // rate limit parallel registering, otherwise entity overload will arrive and resulting in timeouts
                Thread.Sleep(100);

            // Paired with the decrement in the finally block, so an exception in between does
            // not leave the counter raised.
            Interlocked.Increment(ref ChannelsRegistering);
            try
            {
                long sID = GetEntityId(req);

                // A service ID of -1 skips device registration, but the module state below is
                // still set to running.
                if (sID != (-1))
                {
                    //Service Id needs to be set
                    this.Srpcd.RegisterServiceID(sID, SrpcCallBack);

                    if (Log.IsDebugEnabled())
                        Log.Debug(nameof(AddSpecificDevice), "Start Service: " + sID);

                    //Device is Added to Modul and Started
                    lock (this.Lock)
                    {
                        // Added under Lock because SrpcCallBack walks Devices under the same lock
                        // when it allocates and closes channels.
                        this.Devices.Add(new ExtensionDeviceTransgate(sID, MyInstallationGuid));
                    }

                    // The service is registered with the module's own IP and port. Its status is
                    // set to OK only on success; a failure is only logged, and the device stays in
                    // Devices.
                    Error err = InstallationManager.GetInstance().GetInstallation(this.MyInstallationGuid).EntityAgent.RegisterService(sID, this.DeviceType, this.VaConfig.ModulIP, this.VaConfig.ModulPort);
                    if (err != Error.OK)
                        Log.Error(nameof(AddSpecificDevice), "Start Device: " + err.ToString());
                    else
                        InstallationManager.GetInstance().GetInstallation(this.MyInstallationGuid).EntityAgent.SetStatus(sID, (int)RState.OK);
                }

                //Server is running
                MyState |= VaCommon.ServerExtensionState.RUNNING;
                // Together with the line above, sets the RUNNING flag and clears PENDING in
                // MyState, leaving any other flags unchanged.
                MyState &= ~VaCommon.ServerExtensionState.PENDING;
            }
            finally
            {
                Interlocked.Decrement(ref ChannelsRegistering);
            }

        }

        /// <summary>
        /// Called when the Ov6.0 entity collection changed.
        /// </summary>
        protected override void EntityChanged()
        {
            base.EntityChanged();
        }       

        /// <summary>
        /// SRPCs the call back.
        /// </summary>
        /// <param name="go">The go.</param>
        /// <param name="sid">The sid.</param>
        /// <returns></returns>
        public override MethodResult<SolneDor.Base.GObject> SrpcCallBack(GObject go, long sid)
        {
            SrpcRequestObject request = SrpcRequestObject.CreateFromGObject(go);
            SrpcResponseObject response = null;
            SrpcResult result = null;

            if (request is AllocateTranscodingChannelReq)
            {
                AllocateTranscodingChannelRsp allocateReq = new AllocateTranscodingChannelRsp();
                allocateReq.AllocatedChannelID = -1;
                // The response starts as NoFreeChannel with channel -1, and the caller gets
                // exactly that if no device qualifies.
                allocateReq.ErrorCode = (int)SRPCTranscodingError.NoFreeChannel;
            
                lock (this.Lock) // switching allocator
                {
                    foreach (ExtensionDevice device in this.Devices)
                    {
                        // A channel counts as free when its AllocatorID is -1 and its status is
                        // OK; the first such device in list order is taken.
                        if (device is ExtensionDeviceTransgate ed && ed.TranscodingGatewayChannel.AllocatorID == -1 && ed.TranscodingGatewayChannel.Status == (int)SolneDor.VisionNetworkBase.VMSNetBaseState.OK)
                        {
                            // The channel is claimed and persisted while the lock is held, and the
                            // SetEntity result is not checked.
                            ed.TranscodingGatewayChannel.AllocatorID = (request as AllocateTranscodingChannelReq).RequesterID;
                            InstallationManager.GetInstance().GetInstallation(this.MyInstallationGuid).EntityAgent.SetEntity(ed.TranscodingGatewayChannel);
                            // The device ID is returned as the channel ID, and later parameter,
                            // transcode and close requests look the device up by this value.
                            allocateReq.AllocatedChannelID = ed.ID;
                            allocateReq.ErrorCode = 0;
                            break;
                        }
                    }
                }
                response = allocateReq;
            }
            else if(request is SetTranscodingStreamParameterReq)
            {
                SetTranscodingStreamParameterReq setStreamParameter = request as SetTranscodingStreamParameterReq;
                SetTranscodingStreamParameterRsp setStreamResponse = new SetTranscodingStreamParameterRsp();


                ExtensionDevice targetDevice = this.Devices.Find(a => a.ID == setStreamParameter.ChannelID);

                if (targetDevice != null)
                {
                    // If the ID matches a device of another type, no error code is set on the
                    // response.
                    if (targetDevice is ExtensionDeviceTransgate ed)
                    {
                        ed.TranscodingParameters = setStreamParameter;
                        // The parameters are stored on the device before initialisation, and the
                        // init result becomes the response code.
                        setStreamResponse.ErrorCode = (int)ed.InitTranscodingChannelInternal();
                    }
                }
                else
                {
                    setStreamResponse.ErrorCode = (int)SRPCTranscodingError.ChannelIdUnknown;
                }
                response = setStreamResponse; 
            }
            else if (request is TranscodeFramesReq)
            {
                TranscodeFramesReq setTranscodeFrames = request as TranscodeFramesReq;
                TranscodeFramesRsp setTranscodeFramesRsp = new TranscodeFramesRsp();


                ExtensionDevice targetDevice = this.Devices.Find(a => a.ID == setTranscodeFrames.ChannelID);

                if (targetDevice != null)
                {
                    if (targetDevice is ExtensionDeviceTransgate ed)
                    {
                        try
                        {
                            // A null frame list and an exception both map to TranscodingFailed.
                            // Otherwise every transcoded frame is copied into the response with
                            // code 0.
                            List<TranscodingContentFrame> transcodedFrames = ed.TransCodeFrames(setTranscodeFrames.Frames);
                            if (transcodedFrames == null)
                            {
                                Log.Error(" SRPCCallBack", "no frames transcoded");
                                setTranscodeFramesRsp.ErrorCode = (int)SRPCTranscodingError.TranscodingFailed;
                            }
                            else
                            {
                                Log.Debug(" SRPCCallBack", "                      Returning " + transcodedFrames.Count + " transcoded frames");

                                setTranscodeFramesRsp.Frames.AddRange(transcodedFrames);
                                setTranscodeFramesRsp.ErrorCode = 0;
                            }
                        }
                        catch (Exception ex)
                        {
                            Log.Error("SRPCCallBack ->TranscodeFramesReq", "Error transcoding the given Frames" + ex.Message);
                            setTranscodeFramesRsp.ErrorCode = (int)SRPCTranscodingError.TranscodingFailed;
                        }
                    }
                }
                else
                {
                    setTranscodeFramesRsp.ErrorCode = (int)SRPCTranscodingError.ChannelIdUnknown;
                }

               

                response = setTranscodeFramesRsp;
            }
            else if (request is CloseTranscodingChannelReq)
            {
                CloseTranscodingChannelRsp closeReq = new CloseTranscodingChannelRsp();
                // Starts as NoFreeChannel, which is returned when no device has the given ID or
                // the matching device is not a transgate device.
                closeReq.ErrorCode = (int)SRPCTranscodingError.NoFreeChannel;
                lock (this.Lock) // switching allocator
                {
                    foreach (ExtensionDevice device in this.Devices)
                    {
                        if (device.ID == (request as CloseTranscodingChannelReq).ChannelID)
                        {
                            if (!(device is ExtensionDeviceTransgate ed))
                                break;

                            // Releasing clears the allocator, which makes the channel eligible for
                            // allocation again once its status is OK, and also disables it. The
                            // response code is the SetEntity result.
                            ed.TranscodingGatewayChannel.AllocatorID = -1;
                            ed.TranscodingGatewayChannel.ChannelEnabled = false;
                            Error err=InstallationManager.GetInstance().GetInstallation(this.MyInstallationGuid).EntityAgent.SetEntity(ed.TranscodingGatewayChannel);
                            closeReq.ErrorCode = (int)err.Code;
                            break;
                        }
                    }
                }
                response = closeReq;
            }
            else
            {
                // Requests not handled here return the base result directly and skip the response
                // wrapping below.
                return base.SrpcCallBack(go, sid);
            }

            // A missing response is reported as InvalidData; otherwise the response is serialized
            // to a GObject and wrapped with its error code.
            if (response == null)
            {
                result = new SrpcResult((int)SrpcErrorCodes.InvalidData);
            }
            else
            {
                result = new SrpcResult(response.ToGObject());
            }
            return new MethodResult<GObject>(result.Err, result.GObj);
        }

        #endregion Methods
    }
}
