namespace SolneDor.BusinessLogic
{
    /// <summary>
    /// Known tracks in runtime
    /// </summary>
    internal enum Track
    {
        /// <summary>
        /// Describes a track which is needed to handle
        /// with alarms
        /// This is ment to be the *second* track
        /// </summary>
        Alarm,

        /// <summary>
        /// This track handels all normal data, e.g.
        /// this is the archive track
        /// NOTE This is the *first* track
        /// </summary>
        Normal
    }
}
