using System.Runtime.InteropServices;

namespace SolneDor.BusinessLogic.Interop.Win32
{
    // The Win32 HID and RawInput structures (hidpi.h, winuser.h) that the RawInput joystick drivers read, in the layout
    // that hid.dll and user32.dll write.

    public unsafe struct HIDP_CAPS
    {
        public ushort Usage;
        public USAGE UsagePage;
        public ushort InputReportByteLength;
        public ushort OutputReportByteLength;
        public ushort FeatureReportByteLength;
        fixed ushort Reserved[17];
        public ushort NumberLinkCollectionNodes;
        public ushort NumberInputButtonCaps;
        public ushort NumberInputValueCaps;
        public ushort NumberInputDataIndices;
        public ushort NumberOutputButtonCaps;
        public ushort NumberOutputValueCaps;
        public ushort NumberOutputDataIndices;
        public ushort NumberFeatureButtonCaps;
        public ushort NumberFeatureValueCaps;
        public ushort NumberFeatureDataIndices;
    }

    public readonly struct HIDP_RANGE
    {
        public readonly ushort UsageMin;
        public readonly ushort UsageMax;
        public readonly ushort StringMin;
        public readonly ushort StringMax;
        public readonly ushort DesignatorMin;
        public readonly ushort DesignatorMax;
        public readonly ushort DataIndexMin;
        public readonly ushort DataIndexMax;
    }

    public unsafe struct HIDP_VALUE_CAPS
    {
        public USAGE UsagePage;
        public byte ReportID;
        public byte IsAlias;
        public ushort BitField;
        public ushort LinkCollection;
        public ushort LinkUsage;
        public USAGE LinkUsagePage;
        public byte IsRange;
        public byte IsStringRange;
        public byte IsDesignatorRange;
        public byte IsAbsolute;
        public byte HasNull;
        byte Reserved;
        public ushort BitSize;
        public ushort ReportCount;
        fixed ushort Reserved2[5];
        public uint UnitsExp;
        public uint Units;
        public int LogicalMin;
        public int LogicalMax;
        public int PhysicalMin;
        public int PhysicalMax;
        public HIDP_RANGE_UNION RangeData;
    }

    public unsafe struct HIDP_BUTTON_CAPS
    {
        public USAGE UsagePage;
        public byte ReportID;
        public byte IsAlias;
        public ushort BitField;
        public ushort LinkCollection;
        public ushort LinkUsage;
        public USAGE LinkUsagePage;
        public byte IsRange;
        public byte IsStringRange;
        public byte IsDesignatorRange;
        public byte IsAbsolute;
        public ushort ReportCount;
        ushort Reserved2;
        fixed uint Reserved[9];
        public HIDP_RANGE_UNION RangeData;
    }

    public readonly struct RAWKEYBOARD
    {
        public readonly ushort MakeCode;
        public readonly ushort Flags;
        readonly ushort Reserved;
        public readonly ushort VKey;
        public readonly uint Message;
        public readonly uint ExtraInformation;
    }

    /// <summary>
    /// Usage IDs of the Generic Desktop usage page (HID usage tables) that the drivers register for.
    /// </summary>
    public static class GENERICDESKTOPUSAGE
    {
        public const ushort Joystick = 0x04;
        public const ushort Gamepad = 0x05;
    }
}
