using System;

namespace SolneDor.Base
{
    /// <summary>
    /// <para>Methods of the class <c>System.Threading.Thread</c> (e.g. Sleep) are static and therefore cannot
    /// be mocked in Unit Tests. This class provides non-static methods to wrap these static methods.</para>
    /// </summary>
    public class ThreadSleep : ISleep
    {
        /// <summary>
        /// <para>Stops the given interval of time. </para>
        /// The operating system requires a short time to reschedule the thread. Because of this delay
        /// resuming a thread can take some milliseconds more time.
        /// </summary>
        /// <param name="interval">The given sleep time.</param>
        public void Sleep(TimeSpan interval)
        {
            // Throws ArgumentOutOfRangeException for negative intervals other than -1 ms.
            // Timeout.InfiniteTimeSpan blocks forever.
            System.Threading.Thread.Sleep(interval);
        }
    }
}
