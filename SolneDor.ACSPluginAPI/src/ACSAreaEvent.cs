namespace SolneDor.ACSPluginAPI
{
    /// <summary>
    /// The event types that can be triggered by an area.
    /// </summary>
    public enum ACSAreaEvent // do not change unless you're implementing a major API version.
    {
        /// <summary>
        /// Any new event type here becomes a valid key for RegisterForAreaEvents once announced.
        /// </summary>
        AREA_STATE_CHANGED
    }
}
