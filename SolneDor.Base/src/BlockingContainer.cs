using System;
using System.Threading;

namespace SolneDor.Base
{
    /// <summary>
    /// A single slot that passes one value between threads. A write waits until the slot is free,
    /// and a read waits until a value is present.
    /// </summary>
    public class BlockingContainer<T>
    {
        private readonly object _syncRoot = new object();

        private T _contentProperty;
        private readonly VmsTimeout _timeout;
        private ContainerState _state = ContainerState.CAN_WRITE;

        public BlockingContainer(VmsTimeout timeout)
        {
            _timeout = timeout;
        }

        public T Content
        {
            get
            {
                lock (_syncRoot)
                {
                    var deadline = new VmsTimeout(_timeout.Duration);
                    while (_state != ContainerState.CAN_READ)
                    {
                        if (deadline.IsElapsed)
                        {
                            return default(T);
                        }
                        try
                        {
                            // A read waits at most the timeout. The wait is repeated until a value
                            // is present, so a wake-up meant for another thread does not return the
                            // old content; if it times out, the default is returned.
                            Monitor.Wait(_syncRoot, deadline.RemainingMilliseconds);
                        }
                        catch (Exception)
                        {
                        }
                    }
                    _state = ContainerState.CAN_WRITE;
                    Monitor.PulseAll(_syncRoot);
                    return _contentProperty;
                }
            }
            set
            {
                lock (_syncRoot)
                {
                    while (_state != ContainerState.CAN_WRITE)
                    {
                        try
                        {
                            // A write waits with no timeout. The wait is repeated until the slot
                            // is free, so a wake-up meant for another thread does not let the
                            // write proceed while the slot is still full.
                            Monitor.Wait(_syncRoot);
                        }
                        catch (ThreadAbortException)
                        {
                        }
                        catch (Exception)
                        {
                        }
                    }
                    _contentProperty = value;
                    _state = ContainerState.CAN_READ;
                    Monitor.PulseAll(_syncRoot);
                }
            }
        }

        public T GetValueWhenAvailable()
        {
            return Content;
        }

        /// <summary>
        /// Read without the lock, so the result can already be out of date when the caller acts on
        /// it.
        /// </summary>
        public bool CanRead()
        {
            return _state == ContainerState.CAN_READ;
        }

        public bool CanWrite()
        {
            return _state == ContainerState.CAN_WRITE;
        }

        private enum ContainerState
        {
            CAN_READ,
            CAN_WRITE
        }
    }
}
