/*
 * Implements ISynchronizeInvoke by running delegates under one private lock, so calls through the
 * same instance never overlap. BeginInvoke runs Invoke on a thread-pool thread and stores either
 * the result or the exception in a ThreadAsyncResult, then signals its event in finally. EndInvoke
 * blocks on that event and then reads AsyncState, which rethrows any stored exception.
 */
using System;
using System.ComponentModel;
using System.Threading;

namespace LANRINIX.Technology.Util
{
    public class ThreadSyncObject : ISynchronizeInvoke
    {
        private readonly object m_sync;

        public ThreadSyncObject()
        {
            m_sync = new object();
        }

        public IAsyncResult BeginInvoke(Delegate method, object[] args)
        {
            ThreadAsyncResult result = new ThreadAsyncResult();
            ManualResetEvent waitHandle = new ManualResetEvent(false);
            result.AsyncWaitHandle = waitHandle;
            ThreadPool.QueueUserWorkItem
                (
                        e =>
                        {
                            try
                            {
                                // When the delegate throws, DynamicInvoke wraps the exception in a
                                // TargetInvocationException, and that wrapper is what gets stored.
                                result.AsyncState = Invoke(method, args);
                            }
                            catch (Exception ex)
                            {
                                result.Exception = ex;
                            }
                            finally
                            {
                                result.IsCompleted = true;
                                waitHandle.Set();
                            }
                        }
                );

            return result;
        }

        public object EndInvoke(IAsyncResult result)
        {
            // The wait is skipped once IsCompleted is set, which happens in finally just before
            // the event is signalled.
            if (!result.IsCompleted)
            {
                // wait for operation to complete
                result.AsyncWaitHandle.WaitOne();
            }

            return result.AsyncState;
        }

        public object Invoke(Delegate method, object[] args)
        {
            lock (m_sync)
            {
                return method.DynamicInvoke(args);
            }
        }

        public bool InvokeRequired
        {
            get { return true; }
        }
    }
}
