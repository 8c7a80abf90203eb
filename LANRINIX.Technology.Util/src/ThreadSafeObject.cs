/*
 * Wraps a value behind a reader-writer lock so that SafeRead callbacks can run concurrently with
 * each other while SafeWrite callbacks run alone; both pass the stored value to the callback.
 */
#region Using

using System;
using System.Threading;

#endregion

namespace LANRINIX.Technology.Util {
    public class ThreadSafeObject<T> : IDisposable {
        private readonly ReaderWriterLockSlim m_rwLock;
        private T m_value;

        public ThreadSafeObject(T value) {
            // Recursion support lets a callback call SafeRead or SafeWrite again on the same
            // thread, but asking for the write lock while holding only a read lock still throws.
            m_rwLock = new ReaderWriterLockSlim(LockRecursionPolicy.SupportsRecursion);
            m_value = value;
        }

        public void Dispose() {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        private bool disposed;

        protected virtual void Dispose(bool disposing) {
            if (!disposed) {
                if (disposing) {
                    m_rwLock.Dispose();
                }

                disposed = true;
            }
        }

        public void SafeRead(Action<T> readFunction) {
            try {
                m_rwLock.EnterReadLock();
                readFunction(m_value);
            } finally {
                m_rwLock.ExitReadLock();
            }
        }

        public void SafeWrite(Action<T> writeFunction) {
            try {
                m_rwLock.EnterWriteLock();
                writeFunction(m_value);
            } finally {
                m_rwLock.ExitWriteLock();
            }
        }
    }
}
