namespace SolneDor.ACSPluginAPI
{
    /// <summary>
    /// Determines the states of a zone.
    /// </summary>
    public enum ACSZoneState // do not change unless you're implementing a major API version.
    {
        /// <summary>
        /// Values are distinct codes, not flags; a zone is in exactly one state.
        /// </summary>
        UNKNOWN = 0x00,
        OPENED = 0x01,
        CLOSED = 0x02,
        INHIBITED = 0x03,
        ISOLATED = 0x04,
        ALARM = 0x05
    }
}
