/*
 * Holds a HID vendor ID, product ID and optional revision as one value, and converts it to and
 * from DirectInput product GUIDs and hardware-ID strings. Equals and GetHashCode count the
 * revision, while IsSame ignores it. FromDirectInputProductGuid reverses ToDirectInputProductGuid.
 */
using System;
using System.Diagnostics;

namespace SolneDor.Base.Joystick;

[DebuggerDisplay("{ToString()}")]
public readonly struct HidHardwareIdentifier : IEquatable<HidHardwareIdentifier>
{
    public static readonly HidHardwareIdentifier VideotecDcz = new HidHardwareIdentifier(0x204F, 0x0102);
    public static readonly HidHardwareIdentifier AxisT8311Rev1 = new HidHardwareIdentifier(0x07C0, 0x1131);
    public static readonly HidHardwareIdentifier AxisT8311Rev2 = new HidHardwareIdentifier(0x2225, 0x3202);
    public static readonly HidHardwareIdentifier AxisTU9002 = new HidHardwareIdentifier(0x2225, 0x3215);
    public static readonly HidHardwareIdentifier HikVisionDs1005Ki = new HidHardwareIdentifier(0x0483, 0x5710);

    private readonly ushort _productId;
    private readonly ushort _vendorId;
    private readonly ushort _versionNumber;

    public HidHardwareIdentifier(uint vendorId, uint productId, uint versionNumber = 0u)
    {
        // The checked casts throw OverflowException for any argument above 0xFFFF, such as
        // 0x10000.
        _vendorId = checked((ushort)vendorId);
        _productId = checked((ushort)productId);
        _versionNumber = checked((ushort)versionNumber);
    }

    public override bool Equals(object obj)
    {
        return obj is HidHardwareIdentifier other && Equals(other);
    }

    public bool Equals(HidHardwareIdentifier other)
    {
        return _vendorId == other._vendorId && _productId == other._productId && _versionNumber == other._versionNumber;
    }

    public override int GetHashCode()
    {
        // Vendor fills the high half and product the low half, then the revision is XORed in:
        // vendor 0x2225, product 0x3202, revision 0 hashes to 0x22253202.
        return (_vendorId << 16 | _productId) ^ _versionNumber;
    }

    /// <summary>
    /// Matches devices across revisions, unlike Equals.
    /// </summary>
    public bool IsSame(HidHardwareIdentifier other)
    {
        return _vendorId == other._vendorId && _productId == other._productId;
    }

    public Guid ToDirectInputProductGuid()
    {
        // The first GUID field is product shifted up 16 bits OR vendor, so product 0x3202 and
        // vendor 0x2225 give 0x32022225.
        return new Guid((uint)_productId << 16 | _vendorId, 0, 0, 0, 0, (byte)'P', (byte)'I', (byte)'D', (byte)'V', (byte)'I', (byte)'D');
    }

    public string ToDirectInputRegistryPath()
    {
        return string.Format("VID_{0:X4}&PID_{1:X4}", _vendorId, _productId);
    }

    public override string ToString()
    {
        return ToString(false);
    }

    public string ToString(bool includeVersion)
    {
        // Gives text such as HID\VID_2225&PID_3202, with &REV_0000 appended only when
        // includeVersion is true.
        return string.Format("HID\\VID_{0:X4}&PID_{1:X4}", _vendorId, _productId)
            + (includeVersion ? string.Format("&REV_{0:X4}", _versionNumber) : string.Empty);
    }

    public static HidHardwareIdentifier FromDirectInputProductGuid(Guid diProductGuid, ushort versionNumber = 0)
    {
        uint data1 = BitConverter.ToUInt32(diProductGuid.ToByteArray(), 0);
        // Data1 comes first in ToByteArray's output; its low 16 bits are the vendor and its high
        // 16 bits the product.
        return new HidHardwareIdentifier(data1 & 0xFFFFu, data1 >> 16, versionNumber);
    }
}
