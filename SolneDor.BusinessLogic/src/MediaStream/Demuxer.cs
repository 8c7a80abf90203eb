using System;
using System.Windows;
using System.Windows.Threading;

namespace SolneDor.BusinessLogic.MediaStream
{
    /// <summary>
    /// Base class for TCPDemux and UDPDemux used to register for the global application close
    /// because the demuxers are singletons and are closed only after the program exited.
    /// This leads to an error when the dispatcher-Thread is closed before the demuxers because they hold an instance of it.
    /// </summary>
    public abstract class Demuxer
    {
        /// <summary>
        /// Frees the common resources.
        /// Must be implemented by every inherited Demux class.
        /// </summary>
        public abstract void FreeCommonResources();
        /// <summary>
        /// Subscribes to the application close event
        /// </summary>
        internal void RegisterforApplicationClose()
        {
            // Without a WPF application (for example in tests) there is no Exit event, so nothing
            // is registered.
            if (Application.Current == null)
            {
                return;
            }
            // Application.Exit may only be touched on the UI thread, so from other threads the
            // call is re-queued there at idle priority.
            if (!Application.Current.Dispatcher.CheckAccess())
            {
                //queue the task on the ui-threnad.
                Application.Current.Dispatcher.BeginInvoke(
                    DispatcherPriority.SystemIdle,
                    new Action(RegisterforApplicationClose));
                return;
            }
            // Removing the handler first keeps repeated calls from registering it twice.
            Application.Current.Exit -= OnApplicationExit;
            Application.Current.Exit += OnApplicationExit;
        }

        /// <summary>
        /// Called uppon application exit.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="System.EventArgs"/> instance containing the event data.</param>
        protected virtual void OnApplicationExit(object sender, EventArgs e)
        {
            FreeCommonResources();
        }
    }
}
