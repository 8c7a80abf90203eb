/*
 * Attaches a subclass-supplied window procedure to a WPF HwndSource and disposes that source.
 * Initialize stores the source and adds the hook. Public Dispose runs through SafeDispose's
 * interlocked flag, so only its first call reaches Dispose(true).
 */
using System;
using System.Threading;
using System.Windows.Interop;

namespace SolneDor.BusinessLogic.Interop.UI
{
    public abstract class WindowHook : IDisposable
    {
        private HwndSource _hWndSource;

        /// <summary>
        /// 0 until the first SafeDispose call swaps it to -1.
        /// </summary>
        private int _isDisposed;

        protected WindowHook()
        {
        }

        ~WindowHook()
        {
            this.Dispose(false);
        }

        public IntPtr Handle
        {
            get
            {
                // Read into a local so the null check and the Handle read use one reference.
                HwndSource hWndSource = this._hWndSource;
                if (hWndSource == null)
                {
                    return IntPtr.Zero;
                }

                return hWndSource.Handle;
            }
        }

        public void Dispose()
        {
            this.SafeDispose(true);
            GC.SuppressFinalize(this);
        }

        public virtual void Initialize(HwndSource hWndSource)
        {
            this._hWndSource = hWndSource;
            this._hWndSource?.AddHook(this.WindowProcHook);
        }

        protected abstract IntPtr WindowProcHook(IntPtr hwnd, int msg, IntPtr wParam, IntPtr lParam, ref bool handled);

        /// <summary>
        /// Only the disposing path disposes the HwndSource; the finalizer's false call leaves it
        /// alone.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                this._hWndSource?.Dispose();
            }
        }

        private void SafeDispose(bool disposing)
        {
            // Atomic swap from 0 to -1: repeated or concurrent calls see -1 and return.
            if (Interlocked.CompareExchange(ref this._isDisposed, -1, 0) != 0)
            {
                return;
            }

            this.Dispose(disposing);
        }
    }
}
