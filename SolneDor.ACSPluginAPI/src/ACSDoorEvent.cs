namespace SolneDor.ACSPluginAPI
{
    /// <summary>
    /// The event types that can occur while controlling a door.
    /// </summary>
    public enum ACSDoorEvent  // do not change unless you're implementing a major API version.
    {
        /// <summary>
        /// A door only delivers the types announced through ACSDoor.AddDoorEvent.
        /// </summary>
        DOOR_STATE_CHANGED,
        ACCESS_GRANTED,
        ACCESS_TAKEN,
        ACCESS_NOT_TAKEN,
        ACCESS_DENIED,
        DOOR_SABOTAGED
    }
}
