namespace Ocularis
{
    /// <summary>
    /// Describes the names and IDs of events supported by adapters
    /// </summary>
    public interface ICameraEvent
    {
        /// <summary>
        /// GetID is a string id, while GetEventCode gives the separate numeric OCNET code.
        /// </summary>
        string GetID();
        string GetName();

        /// <summary>
        /// OCNET event type
        /// </summary>
        /// <remarks> Here for compatibility with existing implementations.</remarks>
        /// <returns>OCNET event type</returns>
        long GetEventCode();
    }
}
