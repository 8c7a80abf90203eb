namespace SolneDor.BusinessLogic.HeavyweightEntities
{
    /// <summary>
    /// Undefined (-1) is kept apart from Disabled (0), so that "not configured" and "switched off"
    /// can be told apart.
    /// </summary>
    public enum EdgeStorageType
    {
        Undefined = -1,

        /// <summary>
        /// Edge-Storage is disabled for all camera-instances provided with this Config.
        /// </summary>
        Disabled = 0,

        /// <summary>
        /// Edge-Storage is used by every camera-instance provided with the Edge-Storage-Config.
        /// Missed recordings because of network failure will be filled entirely.
        /// </summary>
        FillGaps = 1,

        /// <summary>
        /// Edge-Storage is used by every camera-instance provided with the Edge-Storage-Config.
        /// Missed recordings because of some network failure will not be filled automatically, only the content of the selected timerange (VmsRecordingRangeSelector).
        /// </summary>
        SyncSelectedRange = 2
    }
}
