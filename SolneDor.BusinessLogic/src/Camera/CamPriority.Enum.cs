namespace SolneDor.BusinessLogic.Camera
{

    /// <summary>
    /// Defines the possibles states of the cam priority.
    /// </summary>
    public enum CamPriority
    {
        /// <summary>
        /// Cam priority not supported by target video server.
        /// </summary>
        NotSupported,

        /// <summary>
        /// No priority is set.
        /// </summary>
        NoPriority,

        /// <summary>
        /// Cam priority is set but not for the current user.
        /// </summary>
        PriorityNotForCurrentUser,

        /// <summary>
        /// Cam priority is set, and the logged in user may remove the priority.
        /// </summary>
        RemovablePriority,

        /// <summary>
        /// Cam priority is set, but user may not remove it.
        /// </summary>
        NonRemovablePriority

    }
}
