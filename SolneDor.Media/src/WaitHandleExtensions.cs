/*
 * Lets a WaitHandle be awaited without blocking a thread. A one-shot thread-pool wait completes a
 * TaskCompletionSource when the handle is signalled, a cancellation registration cancels it, and
 * both are released once the await ends.
 */
using System.Threading;
using System.Threading.Tasks;

namespace SolneDor.Media {
    internal static class WaitHandleExtensions {
        private static async Task<bool> WaitOneAsync(this WaitHandle handle, int millisecondsTimeout,
            CancellationToken cancellationToken) {
            RegisteredWaitHandle registeredHandle = null;
            CancellationTokenRegistration tokenRegistration = new CancellationTokenRegistration();
            try {
                var tcs = new TaskCompletionSource<bool>();
                registeredHandle = ThreadPool.RegisterWaitForSingleObject(
                    handle,
                    (state, timedOut) => ((TaskCompletionSource<bool>)state).TrySetResult(!timedOut),
                    tcs,
                    millisecondsTimeout,
                    true);

                tokenRegistration = cancellationToken.Register(
                    state => ((TaskCompletionSource<bool>)state).TrySetCanceled(),
                    tcs);

                // After cancellation this await throws TaskCanceledException.
                return await tcs.Task;
            }
            finally {
                // Both registrations are removed so neither callback can fire after the method
                // returns.
                registeredHandle?.Unregister(null);
                tokenRegistration.Dispose();
            }
        }

        public static Task<bool> WaitOneAsync(this WaitHandle handle, CancellationToken cancellationToken) {
            // A timeout of -1 waits forever, so only a signal or cancellation ends the wait.
            return handle.WaitOneAsync(-1, cancellationToken);
        }
    }
}
