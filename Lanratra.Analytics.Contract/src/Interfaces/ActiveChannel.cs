namespace Lanratra.Analytics.Contract.Interfaces
{
    /// <summary>
    /// An active channel has been created by the client
    /// to analyze a given video stream.
    /// </summary>
    public abstract class ActiveChannel : Channel
    {
        /// <summary>After having provided credentials (<c>SetCredentials</c>),
        /// you must call this function to create a new instance of your channel
        /// and initialize it by either returning <c>Enums.Result.ANALYTICS_OK</c>
        /// or sensible error codes.</summary>
        /// <param name="width"> Frame width of the video frame to be processed.</param>
        /// <param name="height">Frame height of the video frame to be processed.</param>
        /// <param name="numberOfColors">Number of color bands in the image</param>
        public abstract int Init(int width, int height, int numberOfColors);

        /// <summary>Called for every frame that is serialized into the RAM.
        /// Can run blocking, for latency reasons.
        /// Slow processing may result in frames being dropped!</summary>
        /// <param name="frame">The frame as a serialized byte array.</param>
        /// <param name="timeStamp">The frame's timestamp.</param>
        public abstract void ProcessFrame(byte[] frame, long timeStamp);
    }
}
