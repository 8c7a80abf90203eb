/*
 * Carries one batch of tracking data together with the name and ids of its source, the camera
 * device manager endpoint and a timestamp, all set once in the constructor.
 */
using System.Net;
using SolneDor.Base;

namespace SolneDor.VersatileApplicationBase.VaCommon
{
    /// <summary>
    /// Information-Class, when tracking data are sent via Event or Record
    /// </summary>
    public class TrackingDataInformation
    {
        public readonly long ClientId;
        public readonly long SessionId;
        public readonly bool LoopCalibration;
        public readonly long Timestamp;
        /// <summary>
        /// Readonly fixes only the reference: the array is the caller's own and is not copied, so
        /// its bytes can still change.
        /// </summary>
        public readonly byte[] TrackingData;
        public readonly IPEndPoint CameraDeviceManagerHost;
        public readonly long AnalyzingEntityID;
        public readonly long VideoSourceID;
        public readonly string MyName;

        public TrackingDataInformation(string myName, long videoSourceID, long analyzingEntityID,
            IPEndPoint cameraDeviceManagerHost, byte[] trackingData, long timestamp, bool loopCalibration = false, long sessionId = -1L, long clientId = -1L)
        {
            MyName = myName;
            VideoSourceID = videoSourceID;
            AnalyzingEntityID = analyzingEntityID;
            CameraDeviceManagerHost = cameraDeviceManagerHost;
            TrackingData = trackingData;
            Timestamp = timestamp;
            LoopCalibration = loopCalibration;
            SessionId = sessionId;
            ClientId = clientId;
        }
    }
}
