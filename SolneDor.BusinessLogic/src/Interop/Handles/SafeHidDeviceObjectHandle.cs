/*
 * Opens a HID device path with CreateFile for overlapped read/write access and owns the handle,
 * closing it with CloseHandle on release. Create hands out only valid handles; the other methods
 * query the open device through the Hid functions, returning preparsed data in its own safe handle
 * and decoding manufacturer and product strings from a fixed stack buffer.
 */
namespace SolneDor.BusinessLogic.Interop.Handles
{
  using System;
  using System.Security;

  using Microsoft.Win32.SafeHandles;

  using SolneDor.BusinessLogic.Interop.Win32;

  public unsafe class SafeHidDeviceObjectHandle : SafeHandleZeroOrMinusOneIsInvalid
  {
    private SafeHidDeviceObjectHandle(IntPtr handle)
      : base(true)
    {
      SetHandle(handle);
    }

    /// <summary>
    /// Null comes back both for a null path and when CreateFile returns an invalid handle.
    /// </summary>
    public static SafeHidDeviceObjectHandle Create(in string devicePathName)
    {
      if (devicePathName == null)
      {
        return null;
      }

      IntPtr preparsedData;
      fixed (char* name = devicePathName)
      {
        preparsedData = Kernel32.CreateFile(name,
                                            ACCESS_MASK.GENERIC_WRITE | ACCESS_MASK.GENERIC_READ,
                                            FILE_SHARE.READ | FILE_SHARE.WRITE,
                                            null,
                                            CREATION_DISPOSITION.OPEN_EXISTING,
                                            FILE_ATTRIBUTE.OVERLAPPED | FILE_ATTRIBUTE.NORMAL,
                                            IntPtr.Zero);
      }

      var result = new SafeHidDeviceObjectHandle(preparsedData);
      return result.IsInvalid ? null : result;
    }

    public unsafe SafeHidPreparsedData GetPreparsedData()
    {
      IntPtr data;
      // A nonzero return from HidD_GetPreparsedData means success; on failure null is returned and
      // nothing needs releasing.
      if (Hid.HidD_GetPreparsedData(handle, &data) != 0)
      {
        var result = new SafeHidPreparsedData(data, neverReleaseHandle: false);
        return result;
      }

      return null;
    }

    private const UInt32 MAX_USB_STRING_LENGTH_IN_BYTES = 254;

    /// <summary>
    /// The manufacturer string of the device, or null when the device reports none.
    /// </summary>
    public string GetManufacturerString()
    {
      // The length is given in bytes while the buffer holds 2-byte chars: 254 / 2 = 127 chars.
      var buffer = stackalloc char[(int)MAX_USB_STRING_LENGTH_IN_BYTES / 2];
      return Hid.HidD_GetManufacturerString(this, buffer, MAX_USB_STRING_LENGTH_IN_BYTES) != 0 ? ToString(buffer) : null;
    }

    /// <summary>
    /// The product string of the device, or null when the device reports none.
    /// </summary>
    public string GetProductString()
    {
      var buffer = stackalloc char[(int)MAX_USB_STRING_LENGTH_IN_BYTES / 2];
      return Hid.HidD_GetProductString(handle, buffer, MAX_USB_STRING_LENGTH_IN_BYTES) != 0 ? ToString(buffer) : null;
    }

    private static string ToString(char* buffer)
    {
      // Reads all 127 chars, strips trailing nulls, then cuts at any earlier null; for example
      // "Pad\0xyz\0\0" becomes "Pad", and a buffer of only nulls gives null.
      var text = new string(buffer, 0, (int)MAX_USB_STRING_LENGTH_IN_BYTES / 2).TrimEnd('\0');
      var end = text.IndexOf('\0');
      text = end >= 0 ? text.Substring(0, end) : text;
      return text.Length == 0 ? null : text;
    }

    protected override bool ReleaseHandle()
    {
      return Kernel32.CloseHandle(handle) != 0;
    }
  }
}
