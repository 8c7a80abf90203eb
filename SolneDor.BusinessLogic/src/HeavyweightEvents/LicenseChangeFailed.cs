using SolneDor.Base;


namespace SolneDor.BusinessLogic.HeavyweightEvents
{
    /// <summary>
    ///  The workspace server has failed to recognize a new license.
    /// </summary>
    public sealed class LicenseChangeFailed : HeavyweightEvent
    {
        #region Constructors

        /// <summary>
        /// Carries no fields beyond the base event; the type is fixed to LicenseChangeFailed.
        /// </summary>
        public LicenseChangeFailed()
            : base(EventType.LicenseChangeFailed)
        {
        }

        /// <summary>
        /// Builds an identified LicenseChangeFailed event; the type is not a parameter.
        /// </summary>
        public LicenseChangeFailed(long eventID, long sourceID, long causeID, System.DateTime time)
            : base(eventID, EventType.LicenseChangeFailed, sourceID, causeID, time)
        {
        }
        #endregion
    }
}
