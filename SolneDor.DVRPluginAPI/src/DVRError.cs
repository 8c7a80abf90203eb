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
        MaxConnectionsReached,
        AccessDenied,
        NotInitialized,
        INVALID_PARAMETER,
        INVALID_CHANNEL,
        NOT_IMPLEMENTED,
        // Other spellings of the values above, used by plug-ins written against other versions of this API.
        NoError = OK, DVRERROR_NONE = OK,
        CannotConnect = DeviceNotReachable, NotConnected = DeviceNotReachable, ConnectionLost = DeviceNotReachable, DVRERROR_CONNECTION_LOST = DeviceNotReachable,
        InvalidCredentials = UsernameOrPasswordWrong, DVRERROR_NO_CONNECTION = ConnectionClosedByServer,
        OtherError = UnknownError, UnexpectedPluginError = UnknownError, DVRERROR_INTERNAL_ERROR = UnknownError,
        DVRERROR_CORRUPT_DATA = ReceivedFrameCorrupt, DVRERROR_NO_DATA = TimeoutReceiveFrame, NotAuthorized = AccessDenied,
        UNKNOWN = UnknownError, CONNECTION_FAILD = DeviceNotReachable, ACCESS_DENIED = AccessDenied
    }
}
