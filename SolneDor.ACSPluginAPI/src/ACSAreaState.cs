namespace SolneDor.ACSPluginAPI
{
    /// <summary>
    /// Determines the integrated area security level status.
    /// </summary>
    public enum ACSAreaState // do not change unless you're implementing a major API version.
    {
        /// <summary>
        /// Values are distinct codes, not flags; an area is in exactly one state.
        /// </summary>
        UNKNOWN = 0x00,
        ARMED = 0x01,
        DISARMED = 0x02,
        ALARM = 0x03
    }
}
