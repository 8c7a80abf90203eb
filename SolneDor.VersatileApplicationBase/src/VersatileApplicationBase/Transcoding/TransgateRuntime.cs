/*
 * Runtime for transcoding gateway channels, where each channel is an ExtensionDeviceTransgate
 * device. Start registers four SRPC request names. HandleRequest routes the matching request types
 * to handlers that find a channel by ID in Devices under DevicesLock and then act on it. A channel
 * is free while its AllocatorID is -1. Allocation claims the first free channel with OK status for
 * the requester, and close resets the channel to -1, disables it and saves it through the
 * installation's EntityAgent. Heavyweight events for this entity type trigger a status refresh on
 * the matching channel.
 */
using System.Collections.Generic;
using System.Threading;
using SolneDor.Base;
using SolneDor.BusinessLogic;
using SolneDor.BusinessLogic.HeavyweightEntities;
using SolneDor.DataAccess;
using SolneDor.DataAccess.Srpc;
using SolneDor.DataAccess.Srpc.Requests;
using SolneDor.DataAccess.Srpc.Responses;

namespace SolneDor.VersatileApplicationBase.Transcoding
{
    public class TransgateRuntime : Runtime
    {
        private static readonly ILogger Log = LoggerFactory.GetLogger(typeof (TransgateRuntime));

        public TransgateRuntime(int configID, IConfigFactory configFactory, IInstallationRepository installationRepository) : base(configID, configFactory, installationRepository)
        {
        }

        protected override EntityType ReType => EntityType.RuntimeTranscondingGateway;

        protected override HeavyweightEntity CreateEntity()
        {
            return new RuntimeTranscondingGateway();
        }

        public override void Start()
        {
            base.Start();
            // All four names route to the same callback, and HandleRequest then selects the
            // handler by request type.
            SrpcDispatcher.RegisterRequestName("AllocateTranscodingChannel", SrpcCallBack);
            SrpcDispatcher.RegisterRequestName("CloseTranscodingChannel", SrpcCallBack);
            SrpcDispatcher.RegisterRequestName("TranscodeFrames", SrpcCallBack);
            SrpcDispatcher.RegisterRequestName("SetTranscodingStreamParameter", SrpcCallBack);
        }

        /// <summary>
        /// Static, so the limit counts registrations across all runtime instances in the process.
        /// </summary>
        private static int ChannelsRegistering = 0;

        protected override void AddSpecificDevice(StartDeviceReq startDeviceReq)
        {
            // Waits in 100 ms steps while more than ten registrations are in progress before
            // starting this one.
            while (ChannelsRegistering > 10)
            {
                Thread.Sleep(100);
            }
            Interlocked.Increment(ref ChannelsRegistering);
            try
            {
                base.AddSpecificDevice(startDeviceReq);
            }
            finally
            {
                Interlocked.Decrement(ref ChannelsRegistering);
            }


        }

        protected override Device CreateDevice(long id)
        {
            var installationFacade = InstallationManager.GetInstance().GetInstallationFacade(InstallationId);
            return new ExtensionDeviceTransgate(installationFacade.EntityAgent, installationFacade.TokenAgent, id);
        }

        protected override bool CanHandleRequest(SrpcRequestObject req)
        {
            // These are the same four types HandleRequest switches on; any other type would throw
            // there.
            return req is AllocateTranscodingChannelReq || req is SetTranscodingStreamParameterReq ||
                   req is TranscodeFramesReq || req is CloseTranscodingChannelReq;
        }

        protected override MethodResult<GObject> HandleRequest(SrpcRequestObject req)
        {
            SrpcResponseObject rsp;
            switch (req)
            {
                case AllocateTranscodingChannelReq allocateReq:
                    rsp = OnAllocateTranscodingChannelRequest(allocateReq);
                    break;

                case SetTranscodingStreamParameterReq setParamReq:
                    rsp = OnSetTranscodingStreamParameterRequest(setParamReq);
                    break;

                case TranscodeFramesReq transcodeFramesReq:
                    rsp = OnTranscodeFramesRequest(transcodeFramesReq);
                    break;
                case CloseTranscodingChannelReq closeReq:
                    rsp = OnCloseTranscodingChannelRequest(closeReq);
                    break;

                default:
                    // Requests passing CanHandleRequest never reach this branch.
                    throw new System.NotSupportedException($"Cannot handle {req.Name}");
            }

            // The response becomes a GObject, and SrpcResult supplies both the error and the
            // payload for the MethodResult.
            SrpcResult result = new SrpcResult(rsp.ToGObject());
            return new MethodResult<GObject>(result.Err, result.GObj);
        }

        private SrpcResponseObject OnCloseTranscodingChannelRequest(CloseTranscodingChannelReq closeReq)
        {
            CloseTranscodingChannelRsp rsp = new CloseTranscodingChannelRsp();
            // -39101 is returned when no device has the requested ID or the matching device is not
            // a transgate channel.
            rsp.ErrorCode = -39101;
            lock (DevicesLock)
            {
                foreach (var device in Devices)
                {
                    if (device.Id == closeReq.ChannelID)
                    {
                        if (!(device is ExtensionDeviceTransgate dev))
                        {
                            break;
                        }
                        // The in-memory channel is released before saving, so it stays released
                        // even when SetEntity reports an error.
                        dev.TranscodingGatewayChannel.AllocatorID = -1;
                        dev.TranscodingGatewayChannel.ChannelEnabled = false;

                        var result = InstallationManager.GetInstance().GetInstallation(InstallationId).EntityAgent.SetEntity(dev.TranscodingGatewayChannel, VmsTimeout.Default);
                        // On a match, the save's result code becomes the response code.
                        rsp.ErrorCode = (int)result.Code;
                        return rsp;
                    }
                }
            }


            return rsp;
        }

        private SrpcResponseObject OnTranscodeFramesRequest(TranscodeFramesReq transcodeFramesReq)
        {
            TranscodeFramesRsp rsp = new TranscodeFramesRsp();
            Device dev;
            lock (DevicesLock)
            {
                // Only the lookup holds the lock; transcoding below runs outside it, so other
                // requests are not blocked meanwhile.
                dev = Devices.Find(a => a.Id == transcodeFramesReq.ChannelID);

            }

            if (dev != null)
            {
                if (dev is ExtensionDeviceTransgate devT)
                {
                    try
                    {
                        List<TranscodingContentFrame> transcodedFrames =
                            devT.TransCodeFrames(transcodeFramesReq.Frames);
                        if (transcodedFrames == null)
                        {
                            Log.Error(" SRPCCallBack",
                                      "No frames transcoded");
                            // A null frame list and an exception both yield -39103, while an
                            // unknown channel ID yields -39102.
                            rsp.ErrorCode = -39103;
                        }
                        else
                        {
                            Log.Debug(" SRPCCallBack",
                                      "Returning " + transcodedFrames.Count + " transcoded frames");
                            rsp.Frames.AddRange(transcodedFrames);
                            rsp.ErrorCode = 0;
                        }


                    }
                    catch (System.Exception ex)
                    {
                        Log.Error("OnTranscodeFramesRequest", "Error transcoding the given Frames" + ex.Message);
                        rsp.ErrorCode = -39103;
                    }

                }

            }
            else
            {
                rsp.ErrorCode = -39102;
            }

            return rsp;

        }

        private SrpcResponseObject OnSetTranscodingStreamParameterRequest(SetTranscodingStreamParameterReq setParamReq)
        {
            SetTranscodingStreamParameterRsp rsp = new SetTranscodingStreamParameterRsp();
            Device dev;
            lock (DevicesLock)
            {
                dev = Devices.Find(a => a.Id == setParamReq.ChannelID);

            }

            if (dev != null)
            {
                // A found device that is not a transgate channel leaves the error code at the
                // response's default.
                if (dev is ExtensionDeviceTransgate devT)
                {
                    // The whole request is kept as the channel's parameters, and
                    // InitTranscodingChannelInternal applies them; its result becomes the response
                    // code.
                    devT.TranscodingParameters = setParamReq;
                    rsp.ErrorCode = (int)devT.InitTranscodingChannelInternal();
                }
            }
            else
            {
                rsp.ErrorCode = -39102;
            }

            return rsp;
        }

        private SrpcResponseObject OnAllocateTranscodingChannelRequest(AllocateTranscodingChannelReq allocateReq)
        {
            // Stays -1 with code -39101 when every channel is taken or none has OK status.
            AllocateTranscodingChannelRsp rsp = new AllocateTranscodingChannelRsp
            {
                AllocatedChannelID = -1,
                ErrorCode = -39101
            };

            lock (DevicesLock)
            {
                foreach (var device in Devices)
                {
                    // Takes the first device in list order that is unallocated and reports OK
                    // status.
                    if (device is ExtensionDeviceTransgate d &&
                        d.TranscodingGatewayChannel.AllocatorID == -1 &&
                        d.TranscodingGatewayChannel.Status == (int)DeviceStatus.Ok)
                    {
                        d.TranscodingGatewayChannel.AllocatorID = allocateReq.RequesterID;
                        // A token-carrying request stores its deserialized token on the channel,
                        // and a plain request clears any token left from a previous allocation.
                        if (allocateReq is AllocateTranscodingChannelWithTokenRequest request)
                        {
                            d.Token = new BusinessLogic.JwtToken.JwtTokenHandler().Deserialize(request.TokenBytes);
                        }
                        else
                        {
                            d.Token = null;
                        }
                        Log.Info("OnAllocateTranscodingChannelRequest",
                            $"Allocated channel for requester {allocateReq.RequesterID}");

                        // Unlike close, allocation only changes the in-memory channel and does not
                        // call SetEntity.
                        rsp.AllocatedChannelID = d.Id;
                        rsp.ErrorCode = Error.OK.Number;
                        break;
                    }
                }
            }


            return rsp;
        }

        protected override void OnHeavyweightEventReceived(HeavyweightEvent args)
        {
            base.OnHeavyweightEventReceived(args);
            // The event type is compared with the entity type's numeric value cast to EventType.
            if (args.Type == (EventType)EntityType.RuntimeTranscondingGateway)
            {
                lock (DevicesLock)
                {
                    foreach (ExtensionDevice device in Devices)
                    {
                        // The source may be either the channel itself or its camera; only the
                        // first matching device is refreshed, and a non-transgate match ends the
                        // search.
                        if (args.SourceID == device.Id || args.SourceID == device.CameraID)
                        {
                            if (!(device is ExtensionDeviceTransgate dev))
                            {
                                break;
                            }
                            dev.EntityStatusChanged();
                            return;
                        }
                    }
                }
            }
        }
    }
}
