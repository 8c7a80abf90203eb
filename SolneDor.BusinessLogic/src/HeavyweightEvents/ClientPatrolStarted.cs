using System;
using SolneDor.Base;

namespace SolneDor.BusinessLogic.HeavyweightEvents
{
   /// <summary>
    /// The event is created by a client, if a patrol is started 
   /// </summary>
    public sealed class ClientPatrolStarted : ClientEvent
    {
        #region Constructors

        /// <summary>
        /// Parameterless constructor for XML deserialization; the type is fixed to
        /// ClientPatrolStarted.
        /// </summary>
        public ClientPatrolStarted()
            : base(SolneDor.Base.EventType.ClientPatrolStarted)
        {
        }

        /// <summary>
        /// Builds an identified ClientPatrolStarted event; the type is not a parameter.
        /// </summary>
        public ClientPatrolStarted(long eventID, long sourceID, long causeID, System.DateTime time)
            : base(eventID, EventType.ClientPatrolStarted, sourceID, causeID, time)
        {
        }
        #endregion
     }
}
