namespace SolneDor.BusinessLogic.Interop.Win32
{
  using System;
  using System.Runtime.InteropServices;

  /// <summary>
  /// Defines the raw input device.
  /// </summary>
  [StructLayout(LayoutKind.Sequential)]
  public readonly struct RAWINPUTDEVICE
  {
    /// <summary>
    /// Top level collection Usage page for the raw input device.
    /// </summary>
    public readonly USAGE usUsagePage;
    /// <summary>
    /// Top level collection Usage for the raw input device.
    /// </summary>
    public readonly UInt16 usUsage;
    /// <summary>
    /// Mode flag that specifies how to interpret the information provided by USagePage and Usage.
    /// </summary>
    public readonly RIDEV dwFlags;
    /// <summary>
    /// Handle to the target window.
    /// </summary>
    public readonly IntPtr hwndTarget;

    public RAWINPUTDEVICE(USAGE usagePage, ushort usage, RIDEV flags, IntPtr hwnd)
    {
      usUsagePage = usagePage;
      usUsage = usage;
      dwFlags = flags;
      hwndTarget = hwnd;
    }

    /// <summary>
    /// Computed from the managed layout, so it is also the size Win32 expects as cbSize.
    /// </summary>
    public static readonly unsafe UInt32 Size = (UInt32)sizeof(RAWINPUTDEVICE);
  }
}
