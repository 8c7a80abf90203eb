/*
 * Routes calls onto one WPF dispatcher held as a static wrapper, finds the process main window,
 * runs multicast delegates one subscriber at a time and toggles an application-wide wait cursor.
 * SetDispatcherThread must run before CheckAccess, Invoke, BeginInvoke or WaitCursor are used,
 * since they all go through Dispatcher, which is null until then. The WaitCursor getter and setter
 * move themselves onto the dispatcher thread, because Mouse.OverrideCursor belongs to the UI
 * thread.
 */
using System;
using System.Diagnostics;
using System.Windows;
using System.Windows.Input;
using System.Windows.Interop;
using System.Windows.Threading;
using SolneDor.ImageResources;

namespace SolneDor.Base
{
    /// <summary>
    /// Class offering useful WPF methods
    /// </summary>    
    public class DelegateUtils
    {
        private static readonly ILogger Log = LoggerFactory.GetLogger(typeof(DelegateUtils));

        public static IDispatcherWrapper Dispatcher { get; private set; }

        private static IntPtr mainWindowHandle = IntPtr.Zero;

        /// <summary>
        /// Read lazily: while no handle has been set or found, each read asks the current process
        /// again. A nonzero handle is then cached, and SetMainWindowHandle replaces it.
        /// </summary>
        public static IntPtr MainWindowHandle
        {
            get
            {
                if (mainWindowHandle == IntPtr.Zero)
                {
                    mainWindowHandle = Process.GetCurrentProcess().MainWindowHandle;
                }
                return mainWindowHandle;
            }
            private set { mainWindowHandle = value; }
        }

        public static Window MainWindow
        {
            get
            {
                if (MainWindowHandle == IntPtr.Zero)
                {
                    return null;
                }

                var source = HwndSource.FromHwnd(MainWindowHandle);
                // HwndSource.FromHwnd returns null for a window not created by WPF in this
                // process, so MainWindow is null in that case too.
                return source == null ? null : source.RootVisual as Window;
            }
        }

        public static void SetDispatcherThread()
        {
            SetDispatcherThread(new DefaultDispatcherWrapper());
        }

        public static void SetDispatcherThread(IDispatcherWrapper dispatcher)
        {
            DelegateUtils.Dispatcher = dispatcher;
            // Also passes the dispatcher setup on to the image cache.
            ImageCacheManager.SetDispatcherThread();
        }

        public static void SetMainWindowHandle(IntPtr handle)
        {
            MainWindowHandle = handle;
        }


        public static bool CheckAccess()
        {
            return Dispatcher.CheckAccess();
        }

        public static object Invoke(Delegate method, params object[] args)
        {
            return Dispatcher.Invoke(method, args);
        }

        public static object BeginInvoke(Delegate method, DispatcherPriority priority, params object[] args)
        {
            return Dispatcher.BeginInvoke(method, priority, args);
        }

        public static DispatcherOperation BeginInvoke(Delegate method, params object[] args)
        {
            return Dispatcher.BeginInvoke(method, args);
        }

        /// <summary>
        /// Calls each subscriber separately, so an exception in one does not stop the rest; the
        /// error is logged at Info level and swallowed. DynamicInvoke wraps handler exceptions in
        /// TargetInvocationException, so that type and its message are what get logged.
        /// </summary>
        public static void CallDelegate(string name, Delegate del, params object[] args)
        {
            if (del == null)
            {
                return;
            }

            Delegate[] invocationList = del.GetInvocationList();
            foreach (var d in invocationList)
            {
                try
                {
                    d.DynamicInvoke(args);
                }
                catch (Exception e)
                {
                    Log.Info("CallDelegate", name, string.Format("{0} calling {1}: {2}",
                        e.GetType(),
                        d,
                        e.Message));
                }
            }
        }

        /// <summary>
        /// Uses the same per-subscriber loop and returns the result of the last subscriber that did
        /// not throw. Handlers that return 1, then 2, then throw give 2. A null del, or no call
        /// that succeeds, gives null.
        /// </summary>
        public static object CallDelegateWithResult(string name, Delegate del, params object[] args)
        {
            object result = null;

            if (del == null)
            {
                return result;
            }

            Delegate[] invocationList = del.GetInvocationList();
            foreach (Delegate d in invocationList)
            {
                try
                {
                    result = d.DynamicInvoke(args);
                }
                catch (Exception e)
                {
                    Log.Info("CallDelegateWithResult", name, string.Format("{0} calling {1}: {2}",
                        e.GetType(),
                        d,
                        e.Message));
                }
            }

            return result;
        }

        static bool waitCursor;
        public static bool WaitCursor
        {
            get
            {
                if (!CheckAccess())
                {
                    // Invoke is synchronous, so a caller off the UI thread blocks until the value
                    // has been read there.
                    return (bool)Dispatcher.Invoke(new Func<bool>(() => { return WaitCursor; }));
                }
                else
                {
                    return waitCursor;
                }
            }

            set
            {
                if (!CheckAccess())
                {
                    // Blocks until the cursor has been changed on the dispatcher thread.
                    Dispatcher.Invoke(new Action(() => { WaitCursor = value; }));
                }
                else
                {
                    waitCursor = value;
                    if (waitCursor)
                    {
                        // OverrideCursor shows the wait cursor over the whole application until it
                        // is reset to null.
                        Mouse.OverrideCursor = Cursors.Wait;
                    }
                    else
                    {
                        Mouse.OverrideCursor = null;
                    }
                }
            }
        }

        public static void SetWaitCursor()
        {
            WaitCursor = true;
        }

        public static void ResetWaitCursor()
        {
            WaitCursor = false;
        }

        /// <summary>
        /// Calls BeginInvoke on the dispatcher.
        /// </summary>
        public static object BeginInvoke(Func<object> p)
        {
            return Dispatcher.BeginInvoke(p);
        }


        /// <summary>
        /// Calls BeginInvoke on the dispatcher.
        /// </summary>
        public static void BeginInvoke(Action p)
        {
            Dispatcher.BeginInvoke(p);
        }

        /// <summary>
        /// Calls Invoke on the dispatcher.
        /// </summary>
        public static object Invoke(Func<object> p)
        {
            return Dispatcher.Invoke(p);
        }

        /// <summary>
        /// Calls Invoke on the dispatcher.
        /// </summary>
        public static void Invoke(Action p)
        {
            Dispatcher.Invoke(p);
        }
    }
}
