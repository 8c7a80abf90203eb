using SolneDor.Base;
using System;


namespace SolneDor.BusinessLogic.HeavyweightEvents
{
    /// <summary>
    /// Holds the previous and new DisplayMode values together with a user comment.
    /// </summary>
    public sealed class ClientModeChanged : ClientEvent
    {
        #region Constructors

        /// <summary>
        /// Parameterless constructor for XML deserialization.
        /// </summary>
        public ClientModeChanged()
            : base(EventType.ClientModeChanged)
        {
        }

        /// <summary>
        /// Builds an identified ClientModeChanged event with the type fixed.
        /// </summary>
        public ClientModeChanged(long eventID, long sourceID, long causeID, System.DateTime time)
            : base(eventID, EventType.ClientModeChanged, sourceID, causeID, time)
        {
        }

        #endregion

        /// <summary>
        /// The user comment of this client event
        /// </summary>
        public string UserComment { get; set; }
        /// <summary>
        /// Previous display mode.
        /// </summary>
        public DisplayMode ModeFrom { get; set; }

        /// <summary>
        /// New display mode.
        /// </summary>
        public DisplayMode ModeTo { get; set; }
    }
}
