namespace SolneDor.VcaApi
{
    /// <summary>
    /// A changed count of a counting rule. Delivered by ApiChannel.GetCountList().
    /// </summary>
    public class Count
    {
        /// <summary>
        /// Index of the counting rule in ApiChannel.Rules.
        /// </summary>
        public int RuleIndex = -1;

        /// <summary>
        /// ID of the rule (Rule.ID) whose count changed.
        /// </summary>
        public long CauseId;

        /// <summary>
        /// The current count.
        /// </summary>
        public long Counter;

        /// <summary>
        /// Time of the last change in milliseconds, as MetaData.Time.
        /// </summary>
        public long LastChange = -1;

        /// <summary>
        /// The tracked object that changed the count last.
        /// </summary>
        public TrackingObject LastObject;
    }
}
