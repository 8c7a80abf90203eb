using System;
using System.Threading.Tasks;

namespace SolneDor.Controls.ViewModels.Patrol
{
    /// <summary>
    /// Runs work off the calling thread, so a patrol step does not hold up the screen; the continuation of the work
    /// gets its task back where the caller started it.
    /// </summary>
    public interface IAsynchronizer
    {
        void Start(Action action);

        void Start<TResult>(Func<object, TResult> function, object state, Action<Task<TResult>> continuation);
    }
}
