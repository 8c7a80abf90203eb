namespace Ocularis
{
    /// <summary>
    /// Unknown = 0 is the default for an unset field.
    /// </summary>
    public enum SystemState { Unknown, Enabled, Disabled, Online, Offline,
        // states the Ocularis base reports beside these: a working device with a warning, one with a
        // fault, and one not yet set up
        Warning, hasProblem, UNINITIALIZED,
        // the callers' spellings of the same states
        UNKNOWN = Unknown, ENABLED = Enabled, DISABLED = Disabled, ONLINE = Online, OFFLINE = Offline,
        Normal = Online, Loss = Offline,
        // the event server's (027) spellings: a connection open or connected, closed, in error
        Open = Online, Connected = Online, Closed = Offline, Error = hasProblem }
}
