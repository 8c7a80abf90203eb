using System;
using System.Threading;
using System.Threading.Tasks;

namespace SolneDor.Controls.ViewModels.Patrol
{
    /// <summary>
    /// Runs the work on the task pool; a continuation runs on the synchronization context of the starting thread (the
    /// UI thread's dispatcher), or on the pool where the starting thread has none.
    /// </summary>
    public class TaskAsynchronizer : IAsynchronizer
    {
        public void Start(Action action)
        {
            Task.Factory.StartNew(action);
        }

        public void Start<TResult>(Func<object, TResult> function, object state, Action<Task<TResult>> continuation)
        {
            TaskScheduler scheduler = SynchronizationContext.Current != null
                ? TaskScheduler.FromCurrentSynchronizationContext()
                : TaskScheduler.Default;
            Task.Factory.StartNew(function, state).ContinueWith(continuation, scheduler);
        }
    }
}
