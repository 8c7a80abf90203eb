namespace SolneDor.Base
{
    /// <summary>
    ///     Embodies RTSP settings.
    /// </summary>
    public class RtspSettings
    {
        /// <summary>
        ///     Port to be used for RTSP of the camera.
        /// </summary>
        public int DefaultRtspPort = 554;

        /// <summary>
        ///     Flag whether RTSP port is configurable.
        /// </summary>
        public bool CanChangeRtspPort;


        public bool CanMultipleRtspPorts;

        public RtspSettings()
        {
        }

        /// <summary>
        ///     Constructor.
        /// </summary>
        /// <param name="defaultRtspPort">
        ///     Port to be used for RTSP of the camera.
        /// </param>
        /// <param name="canChangeRtspPort">
        ///     Flag whether RTSP port is configurable.
        /// </param>
        /// <param name="canMultipleRtspPorts">
        ///     Flag whether RTSP ports are multiple.
        /// </param>
        public RtspSettings(int defaultRtspPort, bool canChangeRtspPort, bool canMultipleRtspPorts)
        {
            DefaultRtspPort = defaultRtspPort;
            CanChangeRtspPort = canChangeRtspPort;
            CanMultipleRtspPorts = canMultipleRtspPorts;
        }
        /// <summary>
        /// This static Equals hides object.Equals(a, b) and throws if either argument is null.
        /// </summary>
        public static bool Equals(RtspSettings rtspSettings1, RtspSettings rtspSettings2)
        {
            if (rtspSettings1.CanChangeRtspPort != rtspSettings2.CanChangeRtspPort)
                return false;

            if (rtspSettings1.CanMultipleRtspPorts != rtspSettings2.CanMultipleRtspPorts)
                return false;

            if (rtspSettings1.DefaultRtspPort != rtspSettings2.DefaultRtspPort)
                return false;

            return true;
        }
        /// <summary>
        ///     Creates a copy of this instance.
        /// </summary>
        /// <returns>
        ///     Copy of this instance.
        /// </returns>
        public RtspSettings Copy()
        {
            // All fields are value types, so this copy is fully independent of the original.
            var result = new RtspSettings
            {
                CanChangeRtspPort = CanChangeRtspPort,
                CanMultipleRtspPorts = CanMultipleRtspPorts,
                DefaultRtspPort = DefaultRtspPort,
            };
            return result;
        }
    }
}
