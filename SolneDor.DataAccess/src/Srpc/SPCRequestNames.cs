namespace SolneDor.DataAccess.Srpc
{
    /// <summary>
    /// Query to the StreamProcessingCentral.
    /// </summary>
    internal static class SPCRequestNames
    {
        /// <summary>
        /// <para>Set application state.</para>
        /// </summary>
        internal const string SET_STATE = @"SetState";

        /// <summary>
        /// <para>Restore all alerts.</para>
        /// </summary>
        internal const string RESTORE_ALL_ALERTS = @"RestoreAllAlerts";
    }
}
