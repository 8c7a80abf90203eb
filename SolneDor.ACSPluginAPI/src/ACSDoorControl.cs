namespace SolneDor.ACSPluginAPI
{
    /// <summary>
    /// The control commands that can be sent to a door.
    /// </summary>
    public enum ACSDoorControl // do not change unless you're implementing a major API version.
    {
        /// <summary>
        /// Plugins announce which of these each door accepts through ACSDoor.AddDoorControl.
        /// </summary>
        ACCESS_DOOR,
        LOCK_DOOR,
        UNLOCK_DOOR,
        BLOCK_DOOR,
        LOCK_DOWN_DOOR,
        LOCK_DOWN_RELEASE_DOOR,
        LOCK_OPEN_DOOR,
        LOCK_OPEN_RELEASE_DOOR,
        RELEASE_DOOR
    }
}
