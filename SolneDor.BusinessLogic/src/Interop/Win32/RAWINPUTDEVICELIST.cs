/*
 * Sequential-layout mirror of one Win32 raw input device list entry: device handle and type, with
 * its byte size.
 */
namespace SolneDor.BusinessLogic.Interop.Win32
{
  using System;
  using System.Diagnostics;
  using System.Runtime.InteropServices;

  [DebuggerDisplay("Type: {dwType}, Handle: {hDevice}")]
  [StructLayout(LayoutKind.Sequential)]
  public readonly struct RAWINPUTDEVICELIST
  {
    public readonly IntPtr hDevice;
    public readonly RIM_TYPE dwType;

    public static readonly unsafe UInt32 Size = (UInt32)sizeof(RAWINPUTDEVICELIST);
  }
}
