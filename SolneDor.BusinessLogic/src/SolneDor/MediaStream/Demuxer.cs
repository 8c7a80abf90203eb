/*
 * Base for demultiplexers that free resources on WPF application exit: subclasses implement
 * FreeCommonResources, which runs from the Application.Exit handler. Registration has to happen on
 * the dispatcher thread, so calls from other threads are re-posted there.
 */
using System;
using System.Reflection;
using System.Windows;
using System.Windows.Threading;
using SolneDor.Base;

namespace SolneDor.MediaStream
{
    public abstract class Demuxer
    {
        private static readonly ILogger Log = LoggerFactory.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        #region CommonResource

        internal void RegisterforApplicationClose()
        {
            if(Application.Current == null)
                return;
            if (Application.Current.Dispatcher.CheckAccess())
            {
                //app exit
                Application.Current.Exit -= OnApplicationExit; // avoid registering more than once
                Application.Current.Exit += OnApplicationExit;
            }
            else
            {
                // The retry is queued at SystemIdle and runs later, so the handler is not attached
                // yet when this returns.
                Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.SystemIdle, new Action(RegisterforApplicationClose));
            }
        }

        protected virtual void OnApplicationExit(object sender, EventArgs e)
        {
            FreeCommonResources();
        }

        public abstract void FreeCommonResources();
        
        #endregion CommonResource
    }
}
