namespace SolneDor.DataAccess
{
    /// <summary>
    /// Request names to send to SCM component.
    /// </summary>
    internal static class TriggerActionRequestNames
    {
        /// <summary>
        /// Request name for data identifiying as trigger action.
        /// </summary>
        internal const string TRIGGER_ACTION = @"TriggerAction";
    }
}
