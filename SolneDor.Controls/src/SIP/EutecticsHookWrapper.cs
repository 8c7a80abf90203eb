/*
 * Declares the native entry points of EUSBi2cHook.dll used to run a monitoring thread, query
 * whether the device is connected and its hook state, and register or unregister a window and
 * thread to receive a message when the state changes.
 */
using System;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Interop;

namespace SolneDor.Controls.SIP
{
    public class EutecticsHookWrapper
    {
        [DllImport("EUSBi2cHook.dll")]
        public static extern uint StartThread();

        [DllImport("EUSBi2cHook.dll")]
        public static extern bool StopThread();

        [DllImport("EUSBi2cHook.dll")]
        public static extern bool DeviceConnected();

        [DllImport("EUSBi2cHook.dll")]
        public static extern bool GetHookState();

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
