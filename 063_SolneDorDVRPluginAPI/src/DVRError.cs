namespace SolneDor.DVRPluginAPI
{
    /// <summary>
    /// This enum contains all possible errors, that can occur when plugins interact with the outside
    /// </summary>
    public enum DVRError
    {
        /// <summary>
        /// OK is value 0, so a default-initialised DVRError reads as success. Callers compare every
        /// other value against it.
        /// </summary>
        OK,
        DeviceNotReachable,
        UsernameOrPasswordWrong,
        ConnectionClosedByServer,
        UnknownError,
        ReceivedFrameCorrupt,
        TimeoutReceiveFrame,
        ChannelDeactivated,
        MaxConnectionsReached
    }
}
