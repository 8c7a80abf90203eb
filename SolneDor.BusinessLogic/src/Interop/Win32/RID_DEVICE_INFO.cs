/*
 * Mirror of the Win32 RID_DEVICE_INFO: mouse, keyboard and hid overlay each other at offset 8, so
 * only the member matching dwType is meaningful.
 */
namespace SolneDor.BusinessLogic.Interop.Win32
{
  using System;
  using System.Diagnostics;
  using System.Runtime.InteropServices;

  [StructLayout(LayoutKind.Explicit)]
  [DebuggerDisplay("Type: {dwType}")]
  public readonly struct RID_DEVICE_INFO
  {
    [FieldOffset(0)]
    public readonly UInt32 cbSize;
    [FieldOffset(4)]
    public readonly RIM_TYPE dwType;
    [FieldOffset(8)]
    public readonly RID_DEVICE_INFO_MOUSE mouse;
    [FieldOffset(8)]
    public readonly RID_DEVICE_INFO_KEYBOARD keyboard;
    [FieldOffset(8)]
    public readonly RID_DEVICE_INFO_HID hid;

    /// <summary>
    /// The argument is ignored; it only gives a way to build an instance with cbSize set to the
    /// struct's own size.
    /// </summary>
    public RID_DEVICE_INFO(bool dummy)
    {
      this.cbSize = Size;
      this.dwType = RIM_TYPE.MOUSE;
      mouse = default;
      keyboard = default;
      hid = default;
    }

    public static readonly unsafe UInt32 Size = (UInt32)sizeof(RID_DEVICE_INFO);
  }
}
