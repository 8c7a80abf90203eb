/*
 * Runs work on tasks started on the default scheduler.
 */
using System;
using System.Threading.Tasks;

namespace SolneDor.Base
{
  public class DefaultTaskService : ITaskService
  {
    public Task Run(Action action)
    {
      return System.Threading.Tasks.Task.Run(action);
    }

    public Task Run(Action action, Action<Task> continuationAction, TaskContinuationOptions continuationOptions)
    {
      // The task is created unstarted, and its continuation is attached before Start, so the
      // continuation is registered before the work can finish. The original task, not the
      // continuation, is returned.
      var task = new Task(action);

      task.ContinueWith(continuationAction, continuationOptions);

      task.Start();

      return task;
    }

    public Task Run<T>(Func<T> function, Action<Task<T>> continuationAction, TaskContinuationOptions continuationOptions)
    {
      var task = new Task<T>(function);

      task.ContinueWith(continuationAction, continuationOptions);

      task.Start();

      return task;
    }
  }
}
