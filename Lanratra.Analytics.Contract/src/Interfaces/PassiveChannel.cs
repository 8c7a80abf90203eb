using System.Net;

namespace Lanratra.Analytics.Contract.Interfaces
{
    /// <summary>
    /// The passive channel does not get the video stream as a direct connection.
    /// Instead, the back-end itself is called with a video stream as its input.
    /// This is the case for the existing IVTRACK integrations.
    /// </summary>
    public abstract class PassiveChannel : Channel
    {
        /// <summary>
        /// For passive channels, the console asks where to send the data.
        /// To keep that simple, only one camera per channel allowed.
        /// </summary>
        public abstract IPEndPoint CameraEndpoint { get; set; }

        /// <summary>
        /// Starts the passive channel.
        /// </summary>
        public abstract int Init();
    }
}
