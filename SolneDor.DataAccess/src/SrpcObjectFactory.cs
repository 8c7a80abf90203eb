/*
 * Turns a GObject into a typed request or response by comparing its Name with the wire-name
 * constants on SrpcObject and passing the object to the static FromGObject of the matching type.
 * Each method walks a single if/else chain, so the name alone decides the type, and a name with no
 * branch leaves the result null. The two methods share no state and do not call each other. The
 * response side recognises fewer names than the request side, so the same GObject can produce a
 * request but no response.
 */
using SolneDor.Base;
using SolneDor.DataAccess.Srpc.Requests;
using SolneDor.DataAccess.Srpc.Responses;

namespace SolneDor.DataAccess
{
    /// <summary>
    /// Comparisons use string equality, so they are ordinal and case-sensitive: "Ping" reaches
    /// PingReq, while "ping" matches no branch and gives null.
    /// </summary>
    public static class SrpcObjectFactory
    {
        /// <summary>
        /// Names with no match return null, so callers must check the result.
        /// </summary>
        public static SrpcRequestObject CreateRequestFromGObject(GObject obj)
        {
            // Stays null unless a branch assigns it. A null or empty Name equals no constant and
            // also ends as null, but a null obj throws when Name is read.
            SrpcRequestObject req = null;

            // All compared strings are distinct, so at most one branch can match. The order of the
            // chain only changes how many comparisons run; "GetStatus", for example, is reached
            // after one failed test.
            if (obj.Name == SrpcObject.PING)
            {
                req = PingReq.FromGObject(obj);
            }
            else if (obj.Name == SrpcObject.GetStatus)
            {
                req = GetStatusReq.FromGObject(obj);
            }
            else if (obj.Name == SrpcObject.TriggerAction)
            {
                req = TriggerActionReq.FromGObject(obj);
            }
            else if (obj.Name == SrpcObject.StartDevice)
            {
                req = StartDeviceReq.FromGObject(obj);
            }
            else if (obj.Name == SrpcObject.StopDevice)
            {
                req = StopDeviceReq.FromGObject(obj);
            }
            else if (obj.Name == SrpcObject.GetMobileClientList)
            {
                req = GetMobileClientListReq.FromGObject(obj);
            }
            else if (obj.Name == SrpcObject.GenericDVRInit)
            {
                // Matching uses the constant's value, not its identifier: the constant is
                // GenericDVRInit, but a GObject must be named "GenericInit" to land here.
                req = GenericDVRInitReq.FromGObject(obj);
            }
            else if (obj.Name == SrpcObject.GenericDVRStartLiveStreaming)
            {
                req = GenericDVRStartLiveStreamingReq.FromGObject(obj);
            }
            else if (obj.Name == SrpcObject.GenericDVRStopLiveStreaming)
            {
                req = GenericDVRStopLiveStreamingReq.FromGObject(obj);
            }
            else if (obj.Name == SrpcObject.GenericDVRShutdown)
            {
                req = GenericDVRShutdownReq.FromGObject(obj);
            }
            else if (obj.Name == SrpcObject.GenericDVRGetConnectionInfo)
            {
                req = GenericDVRConnectionInfoReq.FromGObject(obj);
            }
            else if (obj.Name == SrpcObject.GenericDVROnReceiveNewFrame)
            {
                req = GenericDVROnNewFrameReq.FromGObject(obj);
            }
            else if (obj.Name == SrpcObject.GenericDVROnError)
            {
                req = GenericDVROnErrorReq.FromGObject(obj);
            }
            else if (obj.Name == SrpcObject.GenericDVROnChannelError)
            {
                req = GenericDVROnChannelErrorReq.FromGObject(obj);
            }
            else if (obj.Name == SrpcObject.GenericDVRPing)
            {
                // "GenericPing" and "Ping" are separate wire names. The first reaches
                // GenericDVRPingReq here, and the second reaches PingReq at the top of the chain.
                req = GenericDVRPingReq.FromGObject(obj);
            }
            else if (obj.Name == SrpcObject.GenericDVRGetDeviceDefinition)
            {
                req = GenericDVRGetDeviceDefinitionReq.FromGObject(obj);
            }
            else if (obj.Name == SrpcObject.GenericDVRGetVideoSourceDefinition)
            {
                req = GenericDVRGetVideoSourceDefinitionReq.FromGObject(obj);
            }
            else if (obj.Name == SrpcObject.GenericDVRGetRecordingInfos)
            {
                req = GenericDVRGetRecordingInfosReq.FromGObject(obj);
            }
            else if (obj.Name == SrpcObject.GenericDVRStartArchiveStreaming)
            {
                req = GenericDVRStartArchiveStreamingReq.FromGObject(obj);
            }
            else if (obj.Name == SrpcObject.GenericDVRStopArchiveStreaming)
            {
                req = GenericDVRStopArchiveStreamingReq.FromGObject(obj);
            }
            else if (obj.Name == SrpcObject.GenericDVRReadNearestFrame)
            {
                req = GenericDVRReadNearestFrameReq.FromGObject(obj);
            }
            else if (obj.Name == SrpcObject.GenericDVRReadNextFrame)
            {
                req = GenericDVRReadNextFrameReq.FromGObject(obj);
            }
            else if (obj.Name == SrpcObject.GenericDVRReadPreviousFrame)
            {
                req = GenericDVRReadPreviousFrameReq.FromGObject(obj);
            }
            else if (obj.Name == SrpcObject.GenericDVRSendContinuousCommand)
            {
                req = GenericDVRSendContinuousCommandReq.FromGObject(obj);
            }
            else if (obj.Name == SrpcObject.GenericDVRAddPresetPosition)
            {
                req = GenericDVRAddPresetPositionReq.FromGObject(obj);
            }
            else if (obj.Name == SrpcObject.GenericDVRSetPresetPosition)
            {
                req = GenericDVRSetPresetPositionReq.FromGObject(obj);
            }
            else if (obj.Name == SrpcObject.GenericDVRRemovePresetPosition)
            {
                req = GenericDVRRemovePresetPositionReq.FromGObject(obj);
            }
            else if (obj.Name == SrpcObject.GenericDVRGetInputStates)
            {
                req = GenericDVRGetInputStatesReq.FromGObject(obj);
            }
            else if (obj.Name == SrpcObject.GenericDVRSetOutputState)
            {
                req = GenericDVRSetOutputStateReq.FromGObject(obj);
            }

            else if (obj.Name == SrpcObject.AllocateTranscodingChannel)
            {
                // Some names declared on SrpcObject have no branch in this chain, among them
                // GenericOnReceiveArchiveFrame, AllocateTranscodingChannelWithToken and
                // GetPerformanceData. GObjects with those names fall through to null.
                req = AllocateTranscodingChannelReq.FromGObject(obj);
            }
            else if (obj.Name == SrpcObject.CloseTranscodingChannel)
            {
                req = CloseTranscodingChannelReq.FromGObject(obj);
            }
            else if (obj.Name == SrpcObject.TranscodeFrames)
            {
                req = TranscodeFramesReq.FromGObject(obj);
            }
            else if (obj.Name == SrpcObject.SetTranscodingStreamParameter)
            {
                req = SetTranscodingStreamParameterReq.FromGObject(obj);
            }
            else if (obj.Name == SrpcObject.ViewStateForOVDevice)
            {
                req = ViewStateForOVDeviceReq.FromGObject(obj);
            }


            // Returns whatever FromGObject built, unchanged; this method adds no check of its own
            // on that value.
            return req;
        }

        /// <summary>
        /// Covers fewer names than the request side; for the other requests this returns null.
        /// </summary>
        public static SrpcResponseObject CreateResponseFromGObject(GObject obj)
        {
            // For example, a GObject named "StartDevice" gives a StartDeviceReq from
            // CreateRequestFromGObject but null here, because this chain has no StartDevice
            // branch. The same holds for TriggerAction and for every Generic name except
            // GenericPing.
            SrpcResponseObject resp = null;

            // The chain follows the same rule as the request side: exact, case-sensitive matching
            // on distinct strings, so at most one branch runs.
            if (obj.Name == SrpcObject.PING)
            {
                resp = PingRsp.FromGObject(obj);
            }
            else if (obj.Name == SrpcObject.GetStatus)
            {
                resp = GetStatusRsp.FromGObject(obj);
            }
            else if (obj.Name == SrpcObject.StopDevice)
            {
                resp = StopDeviceRsp.FromGObject(obj);
            }
            else if (obj.Name == SrpcObject.GetMobileClientList)
            {
                resp = GetMobileClientListRsp.FromGObject(obj);
            }
            else if (obj.Name == SrpcObject.GenericDVRPing)
            {
                // GenericPing is the only Generic wire name with a response type in this chain.
                resp = GenericDVRPingRsp.FromGObject(obj);
            }

            else if (obj.Name == SrpcObject.AllocateTranscodingChannel)
            {
                // The transcoding names that have request branches also have response branches
                // here, so each of them gets a typed result in both directions.
                resp = AllocateTranscodingChannelRsp.FromGObject(obj);
            }
            else if (obj.Name == SrpcObject.CloseTranscodingChannel)
            {
                resp = CloseTranscodingChannelRsp.FromGObject(obj);
            }
            else if (obj.Name == SrpcObject.TranscodeFrames)
            {
                resp = TranscodeFramesRsp.FromGObject(obj);
            }
            else if (obj.Name == SrpcObject.SetTranscodingStreamParameter)
            {
                resp = SetTranscodingStreamParameterRsp.FromGObject(obj);
            }

            else if (obj.Name == SrpcObject.ViewStateForOVDevice)
            {
                resp = ViewStateForOVDeviceRsp.FromGObject(obj);
            }


            // A null result means either that the name has no branch here or that the matching
            // FromGObject returned null; this method does not tell the two cases apart.
            return resp;
        }
    }
}
