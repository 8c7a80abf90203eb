/*
 * Lets callers await a WaitHandle without blocking a thread: the thread pool watches the handle
 * and completes a task that a timeout or cancellation can also finish, and the other overloads
 * funnel into the millisecond version.
 */
using System;
using System.Threading;
using System.Threading.Tasks;

namespace SolneDor.Export.Extensions
{
    public static class WaitHandleExtensions
    {
        public static async Task<bool> WaitOneAsync(
            this WaitHandle handle, int millisecondsTimeout, CancellationToken cancellationToken)
        {
            RegisteredWaitHandle registeredHandle = null;
            CancellationTokenRegistration tokenRegistration = default(CancellationTokenRegistration);
            try
            {
                var tcs = new TaskCompletionSource<bool>();
                registeredHandle = ThreadPool.RegisterWaitForSingleObject(
                    handle,
                    (state, timedOut) => ((TaskCompletionSource<bool>)state).TrySetResult(!timedOut),
                    tcs,
                    millisecondsTimeout,
                    true);
                // Cancellation makes the awaited task throw TaskCanceledException.
                tokenRegistration = cancellationToken.Register(
                    state => ((TaskCompletionSource<bool>)state).TrySetCanceled(),
                    tcs);
                return await tcs.Task;
            }
            finally
            {
                // Unregistering the pool wait and disposing the token registration keep both
                // callbacks from outliving the call.
                registeredHandle?.Unregister(null);
                tokenRegistration.Dispose();
            }
        }

        public static Task<bool> WaitOneAsync(this WaitHandle handle, TimeSpan timeout, CancellationToken cancellationToken)
        {
            return handle.WaitOneAsync((int)timeout.TotalMilliseconds, cancellationToken);
        }

        public static Task<bool> WaitOneAsync(this WaitHandle handle, CancellationToken cancellationToken)
        {
            return handle.WaitOneAsync(Timeout.Infinite, cancellationToken);
        }
    }

}
