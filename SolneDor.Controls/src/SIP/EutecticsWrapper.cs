/*
 * Turns hook-switch changes from the native Eutectics library into a HookSwitchEvent. Init
 * attaches a message hook to the main window's HwndSource, and Open starts the native thread and
 * registers that same window handle for the hook-state message. WndProc raises the event when that
 * message arrives, and Dispose stops the thread, unregisters and closes the window. Both Init and
 * Open are needed for events to arrive, and both use the handle captured in the constructor.
 */
using System;
using System.Reflection;
using System.Windows;
using System.Windows.Interop;
using SolneDor.Base;

namespace SolneDor.Controls.SIP
{
    public class EutecticsWrapper : Window, IHookSwitch, IDisposable
    {
        private bool _registered;
        private readonly IntPtr _mainWindowHandle;

        private const int WM_USER = 0x400;
        /// <summary>
        /// Lies in the WM_USER range set aside for private window messages; this value is passed to
        /// RegisterHookMessage and matched in WndProc.
        /// </summary>
        private const int WM_EUTECTICS_USB_HOOK_STATE_CHANGED = WM_USER + 0x2A;

        public EutecticsWrapper()
        {
            // Captured once, so Init, Open and Dispose all refer to the same window handle.
            _mainWindowHandle = DelegateUtils.MainWindowHandle;
        }

        public bool Init()
        {
            var ret = false;
            try
            {
                var source = HwndSource.FromHwnd(_mainWindowHandle);
                if (source != null)
                {
                    source.AddHook(WndProc);
                    ret = true;
                }
            }
            catch (Exception e)
            {
                Log.Info("Init", e.GetType().Name + " at " + e.Source + ": " + e.Message);
            }

            return ret;
        }

        public void FireHookSwitchChanged(bool hook)
        {
            HookSwitchEvent?.Invoke(hook);
        }

        public event HookSwitchEventHandler HookSwitchEvent;

        public bool Open()
        {
            Log.Info("Open", "Trying to find Eutectics Hook switch ...");
            try
            {
                EutecticsHookWrapper.StartThread();
            }
            catch (Exception e)
            {
                Log.Info("Open", "Eutectics open: Expetion: " + e.Message);
                return false;
            }

            _registered = EutecticsHookWrapper.RegisterHookMessage(_mainWindowHandle, 0, WM_EUTECTICS_USB_HOOK_STATE_CHANGED);
            // Open reports true once the thread has started, whether or not a device is connected
            // or registration succeeded.
            if (EutecticsHookWrapper.DeviceConnected())
                Log.Info("Open", "Eutectics open: Hook switch found");
            else
                Log.Info("Open", "Eutectics open: No hook switch found");
            return true;
        }

        public void Dispose()
        {
            try
            {
                EutecticsHookWrapper.StopThread();
                if (_registered)
                {
                    EutecticsHookWrapper.UnRegisterHookMessage(_mainWindowHandle, 0);
                    _registered = false;
                }
            }
            catch (Exception e)
            {
                Log.Info("Close", e.GetType().Name + " unregistering hook: " + e.Message);
            }

            Close();
        }

        private IntPtr WndProc(IntPtr hwnd, int msg, IntPtr wparam, IntPtr lparam, ref bool handled)
        {
            if (msg == WM_EUTECTICS_USB_HOOK_STATE_CHANGED)
            {
                // A zero wParam is read as hook true, and any other value as false.
                var hook = wparam == IntPtr.Zero;
                FireHookSwitchChanged(hook);
                handled = true;
            }
            return IntPtr.Zero;
        }

        private static readonly ILogger Log = LoggerFactory.GetLogger(MethodBase
            .GetCurrentMethod()
            .DeclaringType);
    }
}
