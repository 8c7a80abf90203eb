/*
 * Declares the hid.dll entry points, and the native types and codes needed, to read a HID device's
 * strings, its preparsed data and capabilities, and the usages and values in an input report.
 * HidD_GetPreparsedData writes out a pointer that the HidP_ calls take and that is released
 * through HidD_FreePreparsedData. The HidD_ calls report success as a nonzero byte and leave the
 * Win32 error for Marshal.GetLastWin32Error. The HidP_ calls return an HIDP_STATUS instead.
 */
using System;
using System.Runtime.InteropServices;
using SolneDor.BusinessLogic.Interop.Handles;

namespace SolneDor.BusinessLogic.Interop.Win32
{
    public enum ERROR : uint
    {
        /// <summary>
        /// Win32 error 122, the last-error code when a caller's buffer is too small for the data.
        /// </summary>
        INSUFFICIENT_BUFFER = 122u
    }

    internal enum HIDP_STATUS : int
    {
        /// <summary>
        /// Equals 0x110000: the facility FACILITY_HID_ERROR_CODE (0x11) shifted into the upper
        /// word, with code zero.
        /// </summary>
        SUCCESS = 1114112,
        /// <summary>
        /// Read as unsigned this is 0xC0110005: the high error bits, facility 0x11, and code 5.
        /// </summary>
        VALUE_OUT_OF_RANGE = -1072627707
    }

    public enum HIDP_REPORT_TYPE : int
    {
        HidP_Input
    }

    public readonly struct HIDP_NOTRANGE
    {
        public readonly ushort Usage;
        /// <summary>
        /// The Reserved fields keep each public field at its native offset under the default
        /// sequential layout; dropping one shifts every field after it.
        /// </summary>
        readonly ushort Reserved1;
        public readonly ushort StringIndex;
        readonly ushort Reserved2;
        public readonly ushort DesignatorIndex;
        readonly ushort Reserved3;
        public readonly ushort DataIndex;
        readonly ushort Reserved4;
    }

    [StructLayout(LayoutKind.Explicit)]
    public readonly struct HIDP_RANGE_UNION
    {
        /// <summary>
        /// Both views start at offset 0, so a reader picks one of them for each capability entry.
        /// </summary>
        [FieldOffset(0)] public readonly HIDP_RANGE Range;
        [FieldOffset(0)] public readonly HIDP_NOTRANGE NotRange;
    }

    static class Hid
    {
        const string DllName = "hid.dll";

        public const int FACILITY_HID_ERROR_CODE = 0x11;

        [DllImport(DllName, SetLastError = true)]
        public static extern byte HidD_FreePreparsedData(IntPtr PreparsedData);
        /// <summary>
        /// Buffer receives UTF-16 text because of CharSet.Unicode, and BufferLength counts bytes.
        /// </summary>
        [DllImport(DllName, CharSet = CharSet.Unicode, SetLastError = true)]
        public static extern unsafe byte HidD_GetManufacturerString(SafeHidDeviceObjectHandle HidDeviceObject,
            void* Buffer, uint BufferLength);
        [DllImport(DllName, SetLastError = true)]
        public static extern unsafe byte HidD_GetPreparsedData(IntPtr HidDeviceObject, IntPtr* PreparsedData);
        [DllImport(DllName, CharSet = CharSet.Unicode, SetLastError = true)]
        public static extern unsafe byte HidD_GetProductString(IntPtr HidDeviceObject,
            void* Buffer, uint BufferLength);

        [DllImport(DllName)]
        public static extern unsafe HIDP_STATUS HidP_GetButtonCaps(HIDP_REPORT_TYPE ReportType,
            HIDP_BUTTON_CAPS* ButtonCaps, ushort* ButtonCapsLength, IntPtr PreparsedData);

        [DllImport(DllName)]
        public static extern unsafe HIDP_STATUS HidP_GetCaps(IntPtr PreparsedData, HIDP_CAPS* Capabilities);

        [DllImport(DllName)]
        public static extern unsafe HIDP_STATUS HidP_GetUsages(HIDP_REPORT_TYPE ReportType, USAGE UsagePage,
            ushort linkCollection, ushort* UsageList, uint* UsageLength,
            IntPtr PreparsedData, byte* Report, uint ReportLength);

        [DllImport(DllName)]
        public static extern unsafe HIDP_STATUS HidP_GetUsageValue(HIDP_REPORT_TYPE ReportType, USAGE UsagePage,
            ushort linkCollection, ushort Usage, uint* UsageValue,
            IntPtr PreparsedData, byte* Report, uint ReportLength);

        [DllImport(DllName)]
        public static extern unsafe HIDP_STATUS HidP_GetScaledUsageValue(HIDP_REPORT_TYPE ReportType, USAGE UsagePage,
            ushort linkCollection, ushort Usage, int* UsageValue,
            IntPtr PreparsedData, byte* Report, uint ReportLength);

        [DllImport(DllName)]
        public static extern unsafe HIDP_STATUS HidP_GetValueCaps(HIDP_REPORT_TYPE ReportType, HIDP_VALUE_CAPS* ValueCaps,
            ushort* ValueCapsLength, IntPtr PreparsedData);
    }
}
