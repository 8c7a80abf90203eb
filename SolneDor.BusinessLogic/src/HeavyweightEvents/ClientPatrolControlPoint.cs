using System;
using SolneDor.Base;

namespace SolneDor.BusinessLogic.HeavyweightEvents
{
    /// <summary>
    /// The event is created by a client, if a patrol reaches a control point  
    /// </summary>
    public sealed class ClientPatrolControlPoint : ClientEvent
    {
        #region Constructors

        /// <summary>
        /// Parameterless constructor for XML deserialization; the type is fixed to
        /// ClientPatrolControlPoint.
        /// </summary>
        public ClientPatrolControlPoint()
            : base(SolneDor.Base.EventType.ClientPatrolControlPoint)
        {
        }

        /// <param name="causeID">This parameter is always 0</param>
        public ClientPatrolControlPoint(long eventID, long sourceID, long causeID, System.DateTime time)
            : base(eventID, EventType.ClientPatrolControlPoint, sourceID, causeID, time)
        {
        }
        #endregion
        /// <summary>
        /// The name of the cockpit layout the patrol was defined with
        /// </summary>
        public string Name { get; set; }
      }
}
