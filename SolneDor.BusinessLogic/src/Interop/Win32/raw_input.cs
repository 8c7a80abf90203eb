/*
 * Declares the user32 raw input calls, and the structures, commands and codes they use, to list
 * devices, query their names, info and preparsed data, register for input and read each WM_INPUT
 * report. A report arrives as a RAWINPUT whose Data union holds mouse, keyboard or HID data,
 * depending on the device type in its header. The query calls work in two passes: a null data
 * pointer returns the needed size through pcbSize, then a buffer of that size is passed.
 */
using System;
using System.Diagnostics;
using System.Runtime.InteropServices;

namespace SolneDor.BusinessLogic.Interop.Win32
{
    public enum RIM_TYPE : uint
    {
        MOUSE = 0,
        KEYBOARD = 1,
        HID = 2
    }

    public enum RID : uint
    {
        /// <summary>
        /// Tells GetRawInputData to copy the whole RAWINPUT, header and data together.
        /// </summary>
        INPUT = 0x10000003
    }

    public enum RIDI : uint
    {
        PREPARSEDDATA = 0x20000005,
        /// <summary>
        /// With DEVICENAME, the size passed to and from GetRawInputDeviceInfo counts characters,
        /// not bytes.
        /// </summary>
        DEVICENAME = 0x20000007,
        DEVICEINFO = 0x2000000b
    }

    public readonly struct RAWHID
    {
        public readonly uint dwSizeHid;
        public readonly uint dwCount;
        /// <summary>
        /// Only the first byte of dwCount reports of dwSizeHid bytes each; the rest follows this
        /// struct in the same buffer and must be read through a pointer. For example, 2 reports of
        /// 8 bytes give 16 data bytes.
        /// </summary>
        public readonly byte bRawData;
    }

    public readonly struct RID_DEVICE_INFO_MOUSE
    {
        public readonly uint dwId;
        public readonly uint dwNumberOfButtons;
        public readonly uint dwSampleRate;
        /// <summary>
        /// A Win32 BOOL that is nonzero when the mouse has a horizontal wheel.
        /// </summary>
        public readonly int fHasHorizontalWheel;
    }

    [DebuggerDisplay("Type: {dwType}")]
    public readonly struct RID_DEVICE_INFO_KEYBOARD
    {
        public readonly uint dwType;
        public readonly uint dwSubType;
        public readonly uint dwKeyboardMode;
        public readonly uint dwNumberOfFunctionKeys;
        public readonly uint dwNumberOfIndicators;
        public readonly uint dwNumberOfKeysTotal;
    }

    [DebuggerDisplay("VID: {dwVendorId}, PID: {dwProductId}, REV: {dwVersionNumber} -- Usage: {usUsagePage}/{usUsage}")]
    public readonly struct RID_DEVICE_INFO_HID
    {
        public readonly uint dwVendorId;
        public readonly uint dwProductId;
        public readonly uint dwVersionNumber;
        /// <summary>
        /// Typed as USAGE so it compares directly with GenericDesktop; usUsage is then matched
        /// against values such as USAGE_ID_GENERICDESKTOP.Joystick.
        /// </summary>
        public readonly USAGE usUsagePage;
        public readonly ushort usUsage;
    }

    public readonly struct RAWINPUT
    {
        public readonly RAWINPUTHEADER Header;
        public readonly INPUTDATA Data;

        [StructLayout(LayoutKind.Explicit)]
        public readonly struct INPUTDATA
        {
            [FieldOffset(0)] public readonly RAWMOUSE Mouse;
            [FieldOffset(0)] public readonly RAWKEYBOARD Keyboard;
            [FieldOffset(0)] public readonly RAWHID Hid;
        }
    }

    public readonly struct RAWMOUSE
    {
        public readonly ushort usFlags;
        public readonly MOUSEDATA Data;
        public readonly uint ulRawButtons;
        public readonly int lLastX;
        public readonly int lLastY;
        public readonly uint ulExtraInformation;

        [StructLayout(LayoutKind.Explicit)]
        public readonly struct MOUSEDATA
        {
            /// <summary>
            /// usButtonFlags and usButtonData overlay the first and the second two bytes of
            /// ulButtons.
            /// </summary>
            [FieldOffset(0)] public readonly uint ulButtons;
            [FieldOffset(0)] public readonly ushort usButtonFlags;
            [FieldOffset(2)] public readonly ushort usButtonData;
        }
    }

    [Flags]
    public enum RIDEV : uint
    {
        /// <summary>
        /// Delivers input even when the registering window is not in the foreground.
        /// </summary>
        INPUTSINK = 0x00000100,
    }

    public static class User32
    {
        const string DLL_NAME = "user32.dll";

        /// <summary>
        /// Returns the number of bytes copied, or (uint)-1 on error; cbSizeHeader is the size of
        /// RAWINPUTHEADER.
        /// </summary>
        [DllImport(DLL_NAME, SetLastError = true)]
        public static extern unsafe uint GetRawInputData(IntPtr hRawInput, RID uiCommand, void* pData, uint* pcbSize, uint cbSizeHeader);
        [DllImport(DLL_NAME, SetLastError = true, CharSet = CharSet.Unicode)]
        public static extern unsafe uint GetRawInputDeviceInfo(IntPtr hDevice, RIDI uiCommand, void* pData, uint* pcbSize);
        [DllImport(DLL_NAME, SetLastError = true)]
        public static extern unsafe int GetRawInputDeviceList(RAWINPUTDEVICELIST* pRawInputDeviceList, uint* puiNumDevices, uint cbSize);
        [DllImport(DLL_NAME, SetLastError = true)]
        public static extern unsafe int RegisterRawInputDevices(RAWINPUTDEVICE* pRawInputDevices, uint uiNumDevices, uint cbSize);
    }

    public enum WM : uint
    {
        INPUT = 0x000000FF,
        INPUT_DEVICE_CHANGE = 0x000000FE
    }

    public enum USAGE : ushort
    {
        Undefined = 0x00,
        GenericDesktop = 0x01
    }

    public enum USAGE_ID_GENERICDESKTOP : ushort
    {
        Joystick = 0x04,
        Gamepad = 0x05,
        X = 0x30,
        Y = 0x31,
        Z = 0x32,
        Rx = 0x33
    }
}
