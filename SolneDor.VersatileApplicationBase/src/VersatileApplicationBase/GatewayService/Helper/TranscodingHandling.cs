/*
 * Static helpers that fill in a SolneDor transcoding gateway channel entity and allocate such
 * channels. Each Set method writes one group of channel properties: codec, internal state,
 * external RTSP address, size and alarm, or recording. They return nothing, so callers apply them
 * to the same entity in turn. AllocateFreeChannel checks the transcoding module's current status
 * and loads its channel tree, then logs how many channels are in use. It then asks the runtime
 * agent for a new channel and returns the matching entity from the loaded tree, or the first error
 * it meets.
 */
using System.Collections.Generic;
using System.Linq;
using SolneDor.BusinessLogic;
using SolneDor.BusinessLogic.HeavyweightEntities;
using SolneDor.Base;
using SolneDor.BusinessLogic.JwtToken;

namespace SolneDor.VersatileApplicationBase.GatewayService.Helper
{
    internal class TranscodingHandling
    {
        private static readonly ILogger Log = LoggerFactory.GetLogger(typeof(TranscodingHandling));

        /// <summary>
        /// Codec names are matched exactly, so "H264" falls through to the default and becomes
        /// MJPEG. Only an explicit "mjpeg" from a web client sets TranscodingStreamType. "original"
        /// passes the stream through with codec Unknown.
        /// </summary>
        internal static void SetStreamCodec(string codec, bool webclientType, ref TransCodingGatewayChannelSolneDorEntity transcodingChannel)
        {
            switch (codec)
            {
                case "h264":
                    transcodingChannel.StreamingCodec = MediaCodec.H264;
                    transcodingChannel.StreamingOnlyNoTranscoding = false;
                    break;
                case "mjpeg":
                    transcodingChannel.StreamingCodec = MediaCodec.MJPEG;
                    transcodingChannel.StreamingOnlyNoTranscoding = false;
                    if (webclientType) transcodingChannel.TranscodingStreamType = 2;
                    break;
                case "original":
                    transcodingChannel.StreamingCodec = MediaCodec.Unknown;
                    transcodingChannel.StreamingOnlyNoTranscoding = true;
                    break;
                default:
                    //if the codec is not correct, mjpeg will be used
                    transcodingChannel.StreamingCodec = MediaCodec.MJPEG;
                    transcodingChannel.StreamingOnlyNoTranscoding = false;
                    break;
            }
        }

        /// <summary>
        /// Records the caller's service ID as the allocator and stores the stream mode as its
        /// integer value.
        /// </summary>
        internal static void SetInternalParameters(TransCodingGatewayChannelSolneDorEntity transcodingChannel,
            StreamMode mode, long serviceID)
        {
            transcodingChannel.AllocatorID = serviceID;
            transcodingChannel.StreamingMode = (int) mode;
            transcodingChannel.TranscodingState = 1;
        }

        /// <summary>
        /// A web client is pointed at moduleIp and any other client at soapIp. The RTSP address and
        /// the proxy address get the same value, and the channel is enabled either way.
        /// </summary>
        internal static void SetExternalParameters(bool webclientType,
            TransCodingGatewayChannelSolneDorEntity transcodingChannel, string moduleIp, string soapIp, long rtsPort)
        {
            if (webclientType)
            {
                transcodingChannel.ExternalRTSPIP = moduleIp;
                transcodingChannel.ProxyIPAdress = moduleIp;
            }
            else
            {
                transcodingChannel.ExternalRTSPIP = soapIp;
                transcodingChannel.ProxyIPAdress = soapIp;
            }
            transcodingChannel.ExternalRTSPPort = rtsPort;

            transcodingChannel.ChannelEnabled = true;
        }

        internal static void SetSizeAndAlarm(int width, int height,
            TransCodingGatewayChannelSolneDorEntity transcodingChannel,
            long alarmID)
        {
            // Width is rounded down to a multiple of 16; for example, 650 becomes 640. A width
            // from 0 to 15 becomes 0 and is then replaced by 320, while height is used as given.
            width -= (width%16);
            transcodingChannel.MaxWidth = width == 0 ? 320 : width;
            transcodingChannel.MaxHeight = height;
            transcodingChannel.AlarmID = alarmID;
        }

        internal static void SetRecordingParameters(long cameraID, int fps, bool fast,
            TransCodingGatewayChannelSolneDorEntity transcodingChannel,
            MethodResult<VideoServerEntity> videoServer,
            long timestamp, long endTimestamp)
        {
            // Frame rate is stored in thousandths: 5 fps gives 5000, and 0 is treated as 2 fps,
            // giving 2000.
            transcodingChannel.CameraFPS = (fps == 0 ? 2000 : (fps*1000));
            transcodingChannel.FastAsPossible = fast;
            transcodingChannel.CameraID = cameraID;
            // videoServer is read without checking its Result, so the caller must pass one that
            // holds a value.
            transcodingChannel.CameraName = videoServer.ReturnValue.Name;
            transcodingChannel.ArchiveTimestamp = timestamp;
            transcodingChannel.ArchiveEndTimestamp = endTimestamp;
        }


        /// <summary>
        /// Counts children that are SolneDor channels with an AllocatorID other than -1; children
        /// of other types are skipped.
        /// </summary>
        private static int CountSolnedorChannel(RuntimeTranscondingGateway runtime)
        {
            int result = 0;
            foreach (HeavyweightEntity child in runtime.Children)
            {
                var channel = child as TransCodingGatewayChannelSolneDorEntity;
                if (channel != null && channel.AllocatorID != -1) result++;
            }
            return result;
        }

        internal static MethodResult<TransCodingGatewayChannelSolneDorEntity>
            AllocateFreeChannel(IInstallationFacade installationFacade,
                RuntimeTranscondingGateway runtimeTranscoding, IRuntimeTranscodingAgent runtimeTranscodingAgent,
                long allocatorId, IToken contextToken)
        {
            // The lightweight entity is fetched again, so the status check sees the module's
            // current state rather than the state of the passed-in object.
            LightweightEntity freshLight =
                installationFacade.EntityAgent.GetLightweightEntity(runtimeTranscoding.ID);

            if (freshLight.Status.IsStatusError())
            {
                Log.Error("AllocateFreeChannel",
                    string.Format("Status of transcoding module: '{0} ({1})' isn't ready, status is set to: {2}",
                        freshLight.Name,
                        freshLight.ID, new Error(freshLight.Status)));
                return new MethodResult<TransCodingGatewayChannelSolneDorEntity>(new Error(freshLight.Status));
            }

            // Loads the module with one level of children and a 5 s timeout; the loaded tree is
            // used to count channels and later to find the allocated one.
            var heavy = installationFacade.EntityAgent.GetHeavyweightEntitiesAsTree(runtimeTranscoding.ID,
                new List<int>(), 1, VmsTimeout.FromSeconds(5));

            if (heavy.Result != Error.OK)
            {
                Log.Error("AllocateFreeChannel",
                    string.Format("Can't load transcoding module ({0} ({1})): {2}", freshLight.Name,
                        freshLight.ID, heavy.Result));
                return new MethodResult<TransCodingGatewayChannelSolneDorEntity>(heavy.Result);
            }

            RuntimeTranscondingGateway transcoding = (RuntimeTranscondingGateway) heavy.ReturnValue;

            int counter = CountSolnedorChannel(transcoding);

            // Logs the used count against the fresh entity's number of logical child IDs, for
            // example "3/8".
            Log.Info("AllocateFreeChannel",
                string.Format("Transcoding module '{0} ({1})' has {2}/{3} used channels.",
                    runtimeTranscoding.Name,
                    runtimeTranscoding.ID, counter,
                    freshLight.LogicalChildrenIDs.Count));

            // Waits up to 15 s, and on success ReturnValue holds the new channel's ID.
            var allocationResult = runtimeTranscodingAgent.AllocateTranscodingChannel(allocatorId,
                contextToken, VmsTimeout.FromSeconds(15));

            if (allocationResult.Result != Error.OK)
            {
                Log.Error("AllocateFreeChannel",
                    " Allocating a new channel from transcoding module: " + runtimeTranscoding.Name + " (" +
                    runtimeTranscoding.ID + ") failed. Error: " + allocationResult.Result + " ");
                return new MethodResult<TransCodingGatewayChannelSolneDorEntity>(allocationResult.Result);
            }

            long newTranscodingChannelId = allocationResult.ReturnValue;

            // Children that are not SolneDor channels are skipped; an allocated ID missing from the
            // loaded tree gives an internal error.
            TransCodingGatewayChannelSolneDorEntity allocatedChannel = transcoding.Children.OfType<TransCodingGatewayChannelSolneDorEntity>().FirstOrDefault(channel => channel.ID == newTranscodingChannelId);

            return allocatedChannel != null
                ? new MethodResult<TransCodingGatewayChannelSolneDorEntity>(allocatedChannel)
                : new MethodResult<TransCodingGatewayChannelSolneDorEntity>(new Error(ErrorCode.Server_InternalError));
        }
    }
}
