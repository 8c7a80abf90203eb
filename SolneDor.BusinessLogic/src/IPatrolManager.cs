/*
 * Declares a heavyweight event handler that raises events when a client patrol starts or stops.
 */
using System;
using SolneDor.BusinessLogic.HeavyweightEvents;

#pragma warning disable 1591

namespace SolneDor.BusinessLogic
{
    public interface IPatrolManager : IHeavyweightEventHandler
    {
        event Action<ClientPatrolStarted> PatrolStarted;

        event Action<ClientPatrolStopped> PatrolStopped;
    }
}
