/*
 * Static helpers that fill in a SolneDor transcoding channel entity on a transcoding gateway, log
 * failed connection attempts and count the channels a runtime holds. SetChannel finds the channel
 * among a gateway's children. The other setters each write one group of fields onto that entity:
 * codec, allocator and user, external address, size and alarm, and recording data. No method keeps
 * state of its own; they share only the static logger.
 */
using System.Linq;
using SolneDor.Base;
using SolneDor.BusinessLogic;
using SolneDor.BusinessLogic.HeavyweightEntities;
using SolneDor.DataAccess;

namespace SolneDor.GatewayService.Helper
{
    public class TranscodingHandling
    {
        /// <summary>
        /// Logs only when a runtime is given: with a response, the message reports a failed channel
        /// request and includes response.Result, otherwise a failed connection. The communication's
        /// return value is disposed whenever it is non-null, whether or not anything was logged.
        /// </summary>
        internal static void DisposeCommunicationValue(MethodResult<CommunicationProtocol> communication,
            RuntimeTranscondingGateway transcodingRuntime = null, MethodResult<GObject> response = null)
        {
            if (transcodingRuntime != null)
            {
                Log.Error("DisposeCommunicationValue", response == null
                    ? string.Format("Can't connect to transcoding module: {0} ({1}).", transcodingRuntime.Name,
                        transcodingRuntime.ID)
                    : string.Format(
                        "Could not send request to allocate a new channel from transcoding module: {0} ({1}). Error: {2} ",
                        transcodingRuntime.Name, transcodingRuntime.ID, response.Result));
            }

            if (communication.ReturnValue != null)
                communication.ReturnValue.Dispose();
        }

        /// <summary>
        /// The channel is passed by ref but only its properties are written, so the caller's
        /// reference itself never changes here.
        /// </summary>
        internal static void SetStreamCodec(string codec, bool webclientType,
            ref TransCodingGatewayChannelSolneDorEntity transcodingChannel)
        {
            switch (codec)
            {
                case "h264":
                {
                    transcodingChannel.StreamingCodec = MediaCodec.H264;
                    transcodingChannel.StreamingOnlyNoTranscoding = false;
                }
                    break;
                case "mjpeg":
                {
                    transcodingChannel.StreamingCodec = MediaCodec.MJPEG;
                    transcodingChannel.StreamingOnlyNoTranscoding = false;
                    // TranscodingStreamType is set only for the mjpeg case with a web client;
                    // every other path leaves it as it was.
                    if (webclientType) transcodingChannel.TranscodingStreamType = 2;
                }
                    break;
                // "original" is the only case that marks the channel as streaming only without
                // transcoding and leaves the codec Unknown.
                case "original":
                {
                    transcodingChannel.StreamingCodec = MediaCodec.Unknown;
                    transcodingChannel.StreamingOnlyNoTranscoding = true;
                }
                    break;
                // Any unrecognised string, including null, falls back to MJPEG, but unlike the
                // "mjpeg" case it never sets the stream type.
                default:
                {
                    transcodingChannel.StreamingCodec = MediaCodec.MJPEG;
                    transcodingChannel.StreamingOnlyNoTranscoding = false;
                }
                    break;
            }
        }


        internal static bool SetChannel(long transcodingChannelID, MethodResult<HeavyweightEntity> gateway,
            bool foundTranscodingChannel, ref TransCodingGatewayChannelSolneDorEntity transcodingChannel)
        {
            // Every child is cast to the SolneDor channel type, so a child of another type throws
            // InvalidCastException. The first child with a matching ID wins.
            foreach (TransCodingGatewayChannelSolneDorEntity child in gateway.ReturnValue.Children)
                if (child.ID == transcodingChannelID)
                {
                    foundTranscodingChannel = true;
                    transcodingChannel = child;
                    break;
                }

            // With no match, the incoming flag is returned unchanged and transcodingChannel keeps
            // the value the caller passed in.
            return foundTranscodingChannel;
        }

        internal static void SetInternalParameters(long userID, TransCodingGatewayChannelSolneDorEntity transcodingChannel,
            StreamMode mode, long serviceID)
        {
            // Writing serviceID into AllocatorID is what lets CountSolnedorChannel count this
            // channel, as long as serviceID is not -1.
            transcodingChannel.AllocatorID = serviceID;
            transcodingChannel.UserID = userID;
            transcodingChannel.StreamingMode = (int)mode;
            transcodingChannel.TranscodingState = 1;
        }

        internal static void SetExternalParameters(bool webclientType,
            TransCodingGatewayChannelSolneDorEntity transcodingChannel, string moduleIp, string soapIp, long rtsPort)
        {
            // Web clients get the module IP for both the RTSP and proxy addresses, while other
            // clients get the SOAP IP.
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

        internal static void SetSizeAndAlarm(int width, int height, TransCodingGatewayChannelSolneDorEntity transcodingChannel, long alarmID)
        {
            // Width is rounded down to a multiple of 16, so 1000 becomes 992; any width from 0 to
            // 15 becomes 0 and is then replaced by 320. Height is stored unchanged.
            width -= width % 16;
            transcodingChannel.MaxWidth = width == 0 ? 320 : width;
            transcodingChannel.MaxHeight = height;
            transcodingChannel.AlarmID = alarmID;
        }

        internal static void SetRecordingParameters(long cameraID, int fps, bool fast,
            TransCodingGatewayChannelSolneDorEntity transcodingChannel, MethodResult<VideoServerEntity> videoServer,
            long timestamp, long endTimestamp)
        {
            // FPS is stored times 1000, so 25 becomes 25000, and 0 is stored as 2000, the same as
            // 2.
            transcodingChannel.CameraFPS = fps == 0 ? 2000 : fps * 1000;
            transcodingChannel.FastAsPossible = fast;
            transcodingChannel.CameraID = cameraID;
            // Reads videoServer.ReturnValue directly, so the result must hold a value.
            transcodingChannel.CameraName = videoServer.ReturnValue.Name;
            transcodingChannel.ArchiveTimestamp = timestamp;
            transcodingChannel.ArchiveEndTimestamp = endTimestamp;
        }

        internal static int CountSolnedorChannel(RuntimeTranscondingGateway runtime)
        {
            // A runtime with no children returns 0.
            int count = 0;
            foreach (HeavyweightEntity entity in runtime.Children)
            {
                // Only SolneDor channels whose AllocatorID is not -1 are counted; other child
                // entity types are skipped.
                if (entity is TransCodingGatewayChannelSolneDorEntity &&
                    (entity as TransCodingGatewayChannelSolneDorEntity).AllocatorID != -1) count++;
            }

            return count;
        }
        
        /// <summary>
        /// Only DisposeCommunicationValue writes to this logger.
        /// </summary>
        private static readonly ILogger Log = LoggerFactory.GetLogger(typeof(TranscodingHandling));
    }
}
