/*
 * Runs a patrol one step at a time: Continue gets the next entry from the parser and starts the
 * timer with that entry's delay. When the timer fires, it stops the timer and shows the entity
 * through the callback. The runner never schedules the next step by itself, so each step needs a
 * further Continue call.
 */
using System;
using SolneDor.Base;

namespace SolneDor.BusinessLogic.Patrols
{
    public class PatrolRunner
    {
        private readonly IPatrolRunnerCallback _patrolRunnerCallback;
        private readonly ITimer _timer;
        private readonly IPatrolParser _parser;
        private NextEntryInformation _nextEntry;

        public PatrolRunner(IPatrolRunnerCallback patrolRunnerCallback, ITimer timer, IPatrolParser parser)
        {
            _patrolRunnerCallback = patrolRunnerCallback;
            _timer = timer;
            _timer.Callback = this.OnTimerCallback;
            _parser = parser;
        }

        public void Continue()
        {
            _nextEntry = _parser.GetNext();

            // A negative entity ID ends the patrol without starting the timer.
            if (_nextEntry.EntityId < 0)
            {
                return;
            }

            try
            {
                // An ObjectDisposedException from a disposed timer is swallowed, so Continue
                // quietly does nothing.
                _timer.Start(_nextEntry.Delay);
            }
            catch (ObjectDisposedException)
            {
            }
        }

        private void OnTimerCallback()
        {
            try
            {
                // Stopping the timer first means each Continue shows at most one entity.
                _timer.Stop();
            }
            catch (ObjectDisposedException)
            {
                // Timer wurde zwischenzeitlich gelöscht, ignorieren.
            }

            _patrolRunnerCallback.ShowEntity(_nextEntry.InstallationId, _nextEntry.EntityId);
        }
    }
}
