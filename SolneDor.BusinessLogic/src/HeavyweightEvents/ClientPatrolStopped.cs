using System;
using SolneDor.Base;

namespace SolneDor.BusinessLogic.HeavyweightEvents
{
    /// <summary>
    /// The event is created by a client, if a patrol is stopped
    /// </summary>
    public sealed class ClientPatrolStopped : ClientEvent
    {
        #region Constructors

        /// <summary>
        /// Parameterless constructor for XML deserialization; the type is fixed to
        /// ClientPatrolStopped.
        /// </summary>
        public ClientPatrolStopped()
            : base(SolneDor.Base.EventType.ClientPatrolStopped)
        {
        }

        /// <summary>
        /// Builds an identified ClientPatrolStopped event; the type is not a parameter.
        /// </summary>
        public ClientPatrolStopped(long eventID, long sourceID, long causeID, System.DateTime time)
            : base(eventID, EventType.ClientPatrolStopped, sourceID, causeID, time)
        {
        }
        #endregion
     }
}
