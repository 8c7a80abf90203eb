/*
 * Adapts the native hook-switch library to the HookSwitch interface through a WPF window. Init
 * attaches a window procedure to the main window's message source. Open starts the native thread,
 * reads the initial hook state and registers the main window for WmEutecticsUsbHookStateChanged.
 * Each such message is turned into a bool, cached, and raised as HookSwitchEvent. Close stops the
 * thread, unregisters only if registration succeeded, and then closes the window.
 */
namespace SolneDor.Controls
{
    using SolneDor.Base;
    using System;
    using System.Reflection;
    using System.Windows;
    using System.Windows.Interop;


    public class EutecticsWrapper : Window, HookSwitch
    {
        private static readonly Logger Log = LoggerFactory.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
        private bool registered;
        private IntPtr MainWindowHandle;

        /// <summary>
        /// WM_USER is the start of the Windows range for application-defined messages. The
        /// state-change message is an offset from it, and the same number is handed to
        /// RegisterHookMessage and checked in WndProc.
        /// </summary>
        public const int WmUser = 0x400;
        public const int WmEutecticsUsbHookStateChanged = WmUser + 42;

        public EutecticsWrapper()
        {
            MainWindowHandle = DelegateUtils.MainWindowHandle;
        }

        /// <summary>
        /// Returns false when the main window handle has no HwndSource or when an exception occurs;
        /// the exception type is only logged.
        /// </summary>
        public bool Init()
        {
            bool bInit = false;
            try
            {
                // Get the main window's source
                HwndSource source = HwndSource.FromHwnd(MainWindowHandle);

                // Create Hook
                HwndSourceHook hook = new HwndSourceHook(WndProc);

                // Check
                if ((source != null) && (hook != null))
                {
                    // Adding Custom Message Hook

                    source.AddHook(new HwndSourceHook(this.WndProc));

                    bInit = true;

                }
            }
            catch (Exception ex)
            {
                Log.Info("Init", ex.GetType().Name);
            }
            return bInit;
        }

        public void FireHookSwitchChanged(bool hook)
        {
            // The cached state is updated before subscribers run, so a handler that reads
            // HookSwitchOn sees the new value.
            hookSwitchOn = hook;
            if (this.HookSwitchEvent != null)
            {
                this.HookSwitchEvent(hook);
            }
        }

        public event HookSwitchEventHandler HookSwitchEvent;

        public bool HookSwitchConnected
        {
            get
            {
                return EutecticsHookWrapper.DeviceConnected();
            }
        }

        /// <summary>
        /// Starts as true and keeps that value until Open or a state-change message overwrites it.
        /// </summary>
        private bool hookSwitchOn = true;

        public bool HookSwitchOn
        {
            get
            {
                return hookSwitchOn;
            }
        }

        public bool Open()
        {
            Log.Info("Open", "Trying to find Eutectics Hook switch ...");

            try
            {
                EutecticsHookWrapper.StartThread();
            }
            catch (Exception ex)
            {
                Log.Info("Open", "Eutectics open: Expetion: " + ex.Message);
                return false;
            }

            // The library's state and this flag are inverted: a true hook state from the library
            // means the switch is off here.
            if (EutecticsHookWrapper.GetHookState())
            {
                hookSwitchOn = false;
            }
            else
            {
                hookSwitchOn = true;
            }

            // The result is kept so that Close only unregisters after a successful registration.
            registered = EutecticsHookWrapper.RegisterHookMessage(MainWindowHandle, 0, WmEutecticsUsbHookStateChanged);
           
            if (EutecticsHookWrapper.DeviceConnected())
            {
                Log.Info("Open", "Eutectics open: Hook switch found");
            }
            else
            {
                Log.Info("Open", "Eutectics open: No hook switch found");
            }

            // Returns true whenever StartThread did not throw, even when no device is found or
            // registration failed.
            return true;
        }


        public void Close()
        {
            try
            {
                EutecticsHookWrapper.StopThread();

                if (registered)
                {
                    EutecticsHookWrapper.UnRegisterHookMessage(MainWindowHandle, 0);
                    registered = false;
                }
            }
            catch (Exception ex)
            {
                Log.Info("Close", ex.GetType().Name + " unregistering hook: " + ex.Message);
            }


            // Window.Close runs after the native cleanup, also when that cleanup threw and was
            // only logged.
            base.Close();


        }

        private IntPtr WndProc(IntPtr hwnd, int msg, IntPtr wparam, IntPtr lparam, ref bool handled)
        {

            if (msg == WmEutecticsUsbHookStateChanged)
            {
                bool bHook;

                // A zero wparam means on and any other value means off, consistent with the
                // inverted reading of GetHookState in Open.
                if (wparam == IntPtr.Zero)
                {
                    bHook = true;
                }
                else
                {
                    bHook = false;
                }

                FireHookSwitchChanged(bHook);
                // Marking the message handled keeps later hooks from processing it; any other
                // message passes through with handled left unchanged.
                handled = true;
            }

            return IntPtr.Zero;
        }
    }
}
