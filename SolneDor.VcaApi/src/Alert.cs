namespace SolneDor.VcaApi
{
    /// <summary>
    /// An alert noted by the plugin: which rule fired, when, and for which tracked object.
    /// Delivered by ApiChannel.GetAlerts().
    /// </summary>
    public class Alert
    {
        /// <summary>
        /// Index of the firing rule in ApiChannel.Rules; -1 when the alert belongs to no rule.
        /// </summary>
        public int AlertingRuleIndex = -1;

        /// <summary>
        /// ID of what caused the alert.
        /// </summary>
        public long CauseID;

        /// <summary>
        /// The plugin's own identifier of the event.
        /// </summary>
        public string ThirdpartyEventId = "";

        /// <summary>
        /// Time of the event in milliseconds, as MetaData.Time.
        /// </summary>
        public long TimeOfEvent = -1;

        /// <summary>
        /// The tracked object that caused the alert.
        /// </summary>
        public TrackingObject TObject;
    }
}
