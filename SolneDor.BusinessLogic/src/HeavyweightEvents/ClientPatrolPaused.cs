using System;
using SolneDor.Base;

namespace SolneDor.BusinessLogic.HeavyweightEvents
{
    /// <summary>
    /// The event is created by a client, if a patrol is paused
    /// </summary>
    public sealed class ClientPatrolPaused : ClientEvent
    {
        #region Constructors

        /// <summary>
        /// Parameterless constructor for XML deserialization; the type is fixed to
        /// ClientPatrolPaused.
        /// </summary>
        public ClientPatrolPaused()
            : base(EventType.ClientPatrolPaused)
        {
        }

        /// <summary>
        /// Builds an identified ClientPatrolPaused event; the type is not a parameter.
        /// </summary>
        public ClientPatrolPaused(long eventID, long sourceID, long causeID, System.DateTime time)
            : base(eventID, EventType.ClientPatrolPaused, sourceID, causeID, time)
        {
        }
        #endregion
    }
}
