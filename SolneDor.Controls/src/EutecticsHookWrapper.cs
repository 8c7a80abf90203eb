/*
 * Declares the entry points of the native EUSBi2cHook library through P/Invoke. They start and
 * stop its worker thread, report whether a device is connected and the current hook state, and
 * register or unregister a window and thread for a given message.
 */
namespace SolneDor.Controls
{
    using System;
    using System.Runtime.InteropServices;

    public class EutecticsHookWrapper
    {
        // starts thread, returns thread id
        [DllImport("EUSBi2cHook.dll")]
        public static extern uint StartThread();

        [DllImport("EUSBi2cHook.dll")]
        public static extern bool StopThread();

        // counts not only unregistered hookswitches but sadly hpsu panels too
        [DllImport("EUSBi2cHook.dll")]
        public static extern bool DeviceConnected();

        [DllImport("EUSBi2cHook.dll")]
        public static extern bool GetHookState();

        /// <summary>
        /// EutecticsWrapper passes the main window handle, thread id 0 and its own message number
        /// here, then watches for that message in its window procedure.
        /// </summary>
        [DllImport("EUSBi2cHook.dll")]
        public static extern bool RegisterHookMessage(IntPtr TargetWindowHandle, uint targetThreadId, uint messageId);

        [DllImport("EUSBi2cHook.dll")]
        public static extern bool UnRegisterHookMessage(IntPtr TargetWindowHandle, uint targetThreadId);

        [DllImport("EUSBi2cHook.dll")]
        public static extern bool StopAndExitThread();

        [DllImport("EUSBi2cHook.dll")]
        public static extern bool GetDevicePath(string Path);

    }
}
