/*
 * Relays incoming heavyweight events to typed events: ClientPatrolStarted raises PatrolStarted,
 * ClientPatrolStopped raises PatrolStopped, and other event types are ignored; with no subscribers
 * nothing is raised.
 */
using System;

using SolneDor.BusinessLogic.HeavyweightEvents;

namespace SolneDor.BusinessLogic
{
    public class PatrolManager : IPatrolManager, IHeavyweightEventHandler
    {
        public event Action<ClientPatrolStarted> PatrolStarted;

        public event Action<ClientPatrolStopped> PatrolStopped;

        public void OnHeavyweightEventReceived(HeavyweightEvent args)
        {
            if (args is ClientPatrolStarted patrolStarted)
            {
                PatrolStarted?.Invoke(patrolStarted);
            }
            if (args is ClientPatrolStopped patrolStopped)
            {
                PatrolStopped?.Invoke(patrolStopped);
            }
        }
    }
}
