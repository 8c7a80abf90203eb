using SolneDor.Base;


namespace SolneDor.BusinessLogic.HeavyweightEvents
{
    /// <summary>
    /// The sever has recognized a license change and reinitialized all licensed capabilities.
    /// </summary>
    public sealed class LicenseChangeSucceeded : HeavyweightEvent
    {
        #region Constructors

        /// <summary>
        /// Carries no fields beyond the base event; the type is fixed to LicenseChangeSucceeded.
        /// </summary>
        public LicenseChangeSucceeded()
            : base(EventType.LicenseChangeSucceeded)
        {
        }

        /// <summary>
        /// Builds an identified LicenseChangeSucceeded event; the type is not a parameter.
        /// </summary>
        public LicenseChangeSucceeded(long eventID, long sourceID, long causeID, System.DateTime time)
            : base(eventID, EventType.LicenseChangeSucceeded, sourceID, causeID, time)
        {
        }
        #endregion
    }
}
