/*
 * Installs mouse and keyboard hooks for the calling thread through user32 and raises
 * HookProcInvoked when input activity occurs. Keyboard hook calls raise the event each time nCode
 * is non-negative. Mouse hook calls raise it only when the cursor has moved more than 5 pixels on
 * either axis since the last reported position. Each Add method installs its hook only while the
 * stored handle is zero. Each Remove method resets the handle to zero only if unhooking succeeds.
 * All handles, delegates and the last mouse position are static state shared by these methods.
 */
#region using directives

using System;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Windows.Forms;

#endregion

namespace SolneDor.BusinessLogic
{
  internal static class WindowsHooks
  {
    #region Members

    private delegate int HookProc(int nCode, IntPtr wParam, IntPtr lParam);
    /// <summary>
    /// The delegates are kept in static fields so the garbage collector cannot reclaim them while
    /// native code still holds their function pointers.
    /// </summary>
    private static HookProc _mouseHookProc;
    private static HookProc _keyboardHookProc;
    /// <summary>
    /// These are the hook type ids passed to SetWindowsHookEx. Combined with a thread id, each hook
    /// sees only that thread's input.
    /// </summary>
    const int WH_MOUSE = 7;
    const int WH_KEYBOARD = 2;

    [DllImport("user32.dll", CharSet = CharSet.Auto, CallingConvention = CallingConvention.StdCall)]
    private static extern int SetWindowsHookEx(int idHook, HookProc lpfn, IntPtr hInstance, int threadId);

    [DllImport("user32.dll", CharSet = CharSet.Auto, CallingConvention = CallingConvention.StdCall)]
    private static extern bool UnhookWindowsHookEx(int idHook);

    [DllImport("user32.dll", CharSet = CharSet.Auto, CallingConvention = CallingConvention.StdCall)]
    private static extern int CallNextHookEx(int idHook, int nCode, IntPtr wParam, IntPtr lParam);

    [DllImport("kernel32.dll")]
    private static extern int GetCurrentThreadId();

    /// <summary>
    /// A handle of zero means the hook is not installed, and the Add and Remove methods rely on
    /// this.
    /// </summary>
    private static int hMouseHook = 0;
    private static int hKeyboardHook = 0;

    /// <summary>
    /// Starting far off-screen makes the first mouse event exceed the 5 pixel threshold. For
    /// example, a cursor at X=100 gives a difference of 32100.
    /// </summary>
    private static int _mouseX = -32000;
    private static int _mouseY = -32000;

    #endregion

    #region Structures

    [StructLayout(LayoutKind.Sequential)]
    private class POINT
    {
      public int x;
      public int y;
    }

    [StructLayout(LayoutKind.Sequential)]
    private class MouseHookStruct
    {
      public POINT pt;
      public int hwnd;
      public int wHitTestCode;
      public int dwExtraInfo;
    }

    #endregion

    #region Events

    internal static event MethodInvoker HookProcInvoked;

    #endregion

    #region Methods

    private static int KeyboardHookProc(int nCode, IntPtr wParam, IntPtr lParam)
    {
      // A negative nCode must be passed straight on to the next hook without processing.
      if (nCode < 0)
        return CallNextHookEx(hKeyboardHook, nCode, wParam, lParam);
      if (HookProcInvoked != null)
        HookProcInvoked();
      return CallNextHookEx(hKeyboardHook, nCode, wParam, lParam);
    }

    private static int MouseHookProc(int nCode, IntPtr wParam, IntPtr lParam)
    {
      if (nCode < 0)
        return CallNextHookEx(hMouseHook, nCode, wParam, lParam);

      // The position comes from Control.MousePosition, not from lParam.
      Point mousePoint = Control.MousePosition;
      // Example: with the last position at (100,100) and the cursor now at (104,107), dx is 4 and
      // dy is 7. Because 7 > 5, the event fires and (104,107) is stored.
      int lastMouseMoveX = Math.Abs(_mouseX - mousePoint.X);
      int lastMouseMoveY = Math.Abs(_mouseY - mousePoint.Y);

      // Filters the mouse movement, so only every 5 pixels of mouse movement will do the reset of the frontend
      // If it is not filtered it will be triggered to often
      if ((lastMouseMoveX > 5) || (lastMouseMoveY > 5))
      {
        _mouseX = mousePoint.X;
        _mouseY = mousePoint.Y;

        if (HookProcInvoked != null)
          HookProcInvoked();
      }

      return CallNextHookEx(hMouseHook, nCode, wParam, lParam);
    }

    public static void AddMouseHook()
    {
      // Install the hook

      if (hMouseHook == 0)
      {
        _mouseHookProc = MouseHookProc;

        // A zero module with the current thread id installs a thread-specific hook. If the call
        // fails it returns 0, so the hook stays marked as not installed and a later Add call tries
        // again.
        hMouseHook = SetWindowsHookEx(WH_MOUSE, _mouseHookProc, IntPtr.Zero, GetCurrentThreadId());
      }
    }

    public static void RemoveMouseHook()
    {
      // Remove the hook
      if (hMouseHook != 0)
      {
        bool retMouse = UnhookWindowsHookEx(hMouseHook);
        // If unhooking fails, the handle is kept so that a later Remove call can try again.
        if (retMouse == false)
          return;

        hMouseHook = 0;
      }
    }

    public static void AddKeyboardHook()
    {
      // Install the hook

      if (hKeyboardHook == 0)
      {
        _keyboardHookProc = KeyboardHookProc;

        hKeyboardHook = SetWindowsHookEx(WH_KEYBOARD, _keyboardHookProc, IntPtr.Zero, GetCurrentThreadId());
      }
    }

    public static void RemoveKeyboardHook()
    {
      // Remove the hook
      if (hKeyboardHook != 0)
      {
        bool retKeyboard = UnhookWindowsHookEx(hKeyboardHook);
        if (retKeyboard == false)
          return;

        hKeyboardHook = 0;
      }
    }

    #endregion
  }
}
