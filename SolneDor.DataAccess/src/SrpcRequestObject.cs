/*
 * Passes a fixed list of request-name constants, one call each, to
 * SrpcHashedRequestNames.AddRequestName from a single static method. The method keeps no state of
 * its own, so AddRequestName decides how repeated or duplicate names are handled.
 */
namespace SolneDor.DataAccess
{
	/// <summary>
	/// The constants are referenced by bare name, so they resolve to members of this class or of
	/// SrpcObject.
	/// </summary>
	public class SrpcRequestObject : SrpcObject
	{
		/// <summary>
		/// Registers all known predefined request strings, so that on connection atput level a hash function can be used.
		/// </summary>
		public static void RegisterHashedRequestNames()
		{
			// General device requests come first: ping, status, action triggering, device start
			// and stop, and the mobile client list.
			SrpcHashedRequestNames.AddRequestName(PING);
			SrpcHashedRequestNames.AddRequestName(GetStatus);
			SrpcHashedRequestNames.AddRequestName(TriggerAction);
			SrpcHashedRequestNames.AddRequestName(StartDevice);
			SrpcHashedRequestNames.AddRequestName(StopDevice);
			SrpcHashedRequestNames.AddRequestName(GetMobileClientList);

			// The GenericDVR group covers live and archive streaming, frame reading, preset
			// positions, input and output states, and the On-prefixed frame and error names.
			SrpcHashedRequestNames.AddRequestName(GenericDVRInit);
			SrpcHashedRequestNames.AddRequestName(GenericDVRGetConnectionInfo);
			SrpcHashedRequestNames.AddRequestName(GenericDVRStartLiveStreaming);
			SrpcHashedRequestNames.AddRequestName(GenericDVRStopLiveStreaming);
			SrpcHashedRequestNames.AddRequestName(GenericDVRShutdown);
			SrpcHashedRequestNames.AddRequestName(GenericDVROnReceiveNewFrame);
			SrpcHashedRequestNames.AddRequestName(GenericDVROnError);
			SrpcHashedRequestNames.AddRequestName(GenericDVROnChannelError);
			SrpcHashedRequestNames.AddRequestName(GenericDVRPing);
			SrpcHashedRequestNames.AddRequestName(GenericDVRGetDeviceDefinition);
			SrpcHashedRequestNames.AddRequestName(GenericDVRGetVideoSourceDefinition);
			SrpcHashedRequestNames.AddRequestName(GenericDVRGetRecordingInfos);
			SrpcHashedRequestNames.AddRequestName(GenericDVRStartArchiveStreaming);
			SrpcHashedRequestNames.AddRequestName(GenericDVRStopArchiveStreaming);
			SrpcHashedRequestNames.AddRequestName(GenericDVRReadPreviousFrame);
			SrpcHashedRequestNames.AddRequestName(GenericDVRReadNearestFrame);
			SrpcHashedRequestNames.AddRequestName(GenericDVRReadNextFrame);
			SrpcHashedRequestNames.AddRequestName(GenericDVRSendContinuousCommand);
			SrpcHashedRequestNames.AddRequestName(GenericDVRAddPresetPosition);
			SrpcHashedRequestNames.AddRequestName(GenericDVRSetPresetPosition);
			SrpcHashedRequestNames.AddRequestName(GenericDVRRemovePresetPosition);
			SrpcHashedRequestNames.AddRequestName(GenericDVRGetInputStates);
			SrpcHashedRequestNames.AddRequestName(GenericDVRSetOutputState);

			// Transcoding requests: opening and closing channels, transcoding frames and setting
			// stream parameters.
			SrpcHashedRequestNames.AddRequestName(AllocateTranscodingChannel);
			SrpcHashedRequestNames.AddRequestName(CloseTranscodingChannel);
			SrpcHashedRequestNames.AddRequestName(TranscodeFrames);
			SrpcHashedRequestNames.AddRequestName(SetTranscodingStreamParameter);

			// This method passes only the names listed here, so a new request name must also be
			// added to this list.
			SrpcHashedRequestNames.AddRequestName(ViewStateForOVDevice);
		}
	}
}
