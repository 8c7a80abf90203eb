/*
 * Carries the outcome of a queued call: a completion flag, a wait handle, the return value and any
 * caught exception. Reading AsyncState rethrows that exception, so the caller gets the call's
 * failure instead of a value.
 */
using System;
using System.Threading;

namespace LANRINIX.Technology.Util
{
    public class ThreadAsyncResult : IAsyncResult
    {
        private object m_state;

        public bool IsCompleted { get; set; }

        public WaitHandle AsyncWaitHandle { get; internal set; }

        public object AsyncState
        {
            get
            {
                if (Exception != null)
                {
                    throw Exception;
                }

                return m_state;
            }
            internal set { m_state = value; }
        }

        public bool CompletedSynchronously
        {
            get { return IsCompleted; }
        }

        internal Exception Exception { get; set; }
    }
}
