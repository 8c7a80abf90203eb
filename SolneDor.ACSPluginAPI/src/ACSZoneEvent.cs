namespace SolneDor.ACSPluginAPI
{
    /// <summary>
    /// The event types that can be triggered by a zone.
    /// </summary>
    public enum ACSZoneEvent // do not change unless you're implementing a major API version.
    {
        /// <summary>
        /// Any new event type here becomes a valid key for RegisterForZoneEvents once announced.
        /// </summary>
        ZONE_STATE_CHANGED
    }
}
