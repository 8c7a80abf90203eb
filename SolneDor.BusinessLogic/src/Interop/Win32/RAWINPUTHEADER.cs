/*
 * Sequential-layout mirror of the Win32 raw input header: type, size, device handle and wParam,
 * with its byte size as Size.
 */
namespace SolneDor.BusinessLogic.Interop.Win32
{
  using System;
  using System.Runtime.InteropServices;

  [StructLayout(LayoutKind.Sequential)]
  public readonly struct RAWINPUTHEADER
  {
    public readonly RIM_TYPE dwType;
    public readonly UInt32 dwSize;
    public readonly IntPtr hDevice;
    public readonly UIntPtr wParam;

    public static readonly unsafe UInt32 Size = (UInt32)sizeof(RAWINPUTHEADER);
  }
}
