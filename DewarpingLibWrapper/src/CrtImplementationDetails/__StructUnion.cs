/*
 * Declares value types whose StructLayout Size fixes their byte size, so sizeof and pointer
 * arithmetic over them match the stated number even though most of those bytes belong to no
 * declared field. Each type's only declared field, where it has one, is a private Int32 or Int64
 * that no code here reads, so C# code reaches the contents only through pointers. The Union and
 * InnerUnion types declare no fields at all, only a Size and nested types. Dewarping passes
 * tagPTZ_VALUE and tagBuffer across as typed pointers, casting them from void* in several methods.
 */
using System;
using System.Runtime.InteropServices;

namespace CrtImplementationDetails
{
    /// <summary>
    /// Unlike the other types, this one is declared inside the CrtImplementationDetails namespace;
    /// its 8 bytes are exactly covered by its Int64 field.
    /// </summary>
    [Microsoft.VisualC.MiscellaneousBits(64)]
    [Microsoft.VisualC.DebugInfoInPDBAttribute]
    [System.Runtime.CompilerServices.NativeCppClass]
    [StructLayout(LayoutKind.Sequential, Size = 8)]
    unsafe struct LanguageSupport
    {
        private Int64 data;
    }

}
/// <summary>
/// Size 8 and an Int64 field, so here the declared field fills the whole struct with no extra
/// reserved bytes.
/// </summary>
[Microsoft.VisualC.MiscellaneousBits(65)]
[Microsoft.VisualC.DebugInfoInPDBAttribute]
[System.Runtime.CompilerServices.NativeCppClass]
[StructLayout(LayoutKind.Sequential, Size = 8)]
unsafe struct OpaqueNative
{
    private Int64 data;
}

[Microsoft.VisualC.MiscellaneousBits(65)]
[Microsoft.VisualC.DebugInfoInPDBAttribute]
[System.Runtime.CompilerServices.NativeCppClass]
[StructLayout(LayoutKind.Sequential, Size = 16)]
unsafe struct localeinfo_struct
{
    private Int64 data;
}

/// <summary>
/// UnsafeValueType marks the type as holding an unmanaged buffer that can overflow, so the runtime
/// adds buffer-overrun checks around stack copies of it. The Int32 field covers 4 of the 16 bytes.
/// </summary>
[Microsoft.VisualC.MiscellaneousBits(65)]
[Microsoft.VisualC.DebugInfoInPDBAttribute]
[System.Runtime.CompilerServices.NativeCppClass]
[System.Runtime.CompilerServices.UnsafeValueType]
[StructLayout(LayoutKind.Sequential, Size = 16)]
unsafe struct __s_GUID
{
    private Int32 data;
}

[Microsoft.VisualC.MiscellaneousBits(65)]
[Microsoft.VisualC.DebugInfoInPDBAttribute]
[System.Runtime.CompilerServices.NativeCppClass]
[System.Runtime.CompilerServices.UnsafeValueType]
[StructLayout(LayoutKind.Sequential, Size = 16)]
unsafe struct _GUID
{
    private Int32 data;
}

/// <summary>
/// The only public type in the file, as it must be: Dewarping's public SetPreset and GetPreset take
/// tagPTZ_VALUE* parameters, and C# rejects a public method whose signature uses a less accessible
/// type.
/// </summary>
[Microsoft.VisualC.MiscellaneousBits(65)]
[Microsoft.VisualC.DebugInfoInPDBAttribute]
[System.Runtime.CompilerServices.NativeCppClass]
[System.Runtime.CompilerServices.UnsafeValueType]
[StructLayout(LayoutKind.Sequential, Size = 32)]
public unsafe struct tagPTZ_VALUE
{
    /// <summary>
    /// Covers only the first 8 of 32 bytes; the other 24 are reachable only through a tagPTZ_VALUE*
    /// or a cast byte pointer.
    /// </summary>
    private Int64 data;
}

[Microsoft.VisualC.MiscellaneousBits(65)]
[Microsoft.VisualC.DebugInfoInPDBAttribute]
[System.Runtime.CompilerServices.NativeCppClass]
[System.Runtime.CompilerServices.UnsafeValueType]
[StructLayout(LayoutKind.Sequential, Size = 16)]
unsafe struct tagRECT
{
    private Int32 data;
}

/// <summary>
/// The largest fixed size here apart from tagPROPVARIANT-sized types: 56 bytes, of which the Int32
/// field covers 4, leaving 52 reserved bytes.
/// </summary>
[Microsoft.VisualC.MiscellaneousBits(65)]
[Microsoft.VisualC.DebugInfoInPDBAttribute]
[System.Runtime.CompilerServices.NativeCppClass]
[System.Runtime.CompilerServices.UnsafeValueType]
[StructLayout(LayoutKind.Sequential, Size = 56)]
unsafe struct tagTEXTMETRICA
{
    private Int32 data;
}

[Microsoft.VisualC.MiscellaneousBits(65)]
[Microsoft.VisualC.DebugInfoInPDBAttribute]
[System.Runtime.CompilerServices.NativeCppClass]
[StructLayout(LayoutKind.Sequential, Size = 16)]
unsafe struct _EXCEPTION_POINTERS
{
    private Int64 data;
}

/// <summary>
/// Size 4 with an Int32 field, so the field fills the struct exactly; HDC__ below has the same
/// shape.
/// </summary>
[Microsoft.VisualC.MiscellaneousBits(65)]
[Microsoft.VisualC.DebugInfoInPDBAttribute]
[System.Runtime.CompilerServices.NativeCppClass]
[StructLayout(LayoutKind.Sequential, Size = 4)]
unsafe struct HINSTANCE__
{
    private Int32 data;
}

[Microsoft.VisualC.MiscellaneousBits(65)]
[Microsoft.VisualC.DebugInfoInPDBAttribute]
[System.Runtime.CompilerServices.NativeCppClass]
[StructLayout(LayoutKind.Sequential, Size = 8)]
unsafe struct ICLRRuntimeHost
{
    private Int64 data;
}

[Microsoft.VisualC.MiscellaneousBits(65)]
[Microsoft.VisualC.DebugInfoInPDBAttribute]
[System.Runtime.CompilerServices.NativeCppClass]
[StructLayout(LayoutKind.Sequential, Size = 8)]
unsafe struct ICorRuntimeHost
{
    private Int64 data;
}

/// <summary>
/// 16 bytes with one Int64 field, so the second 8 bytes are reserved with no field name.
/// </summary>
[Microsoft.VisualC.MiscellaneousBits(65)]
[Microsoft.VisualC.DebugInfoInPDBAttribute]
[System.Runtime.CompilerServices.NativeCppClass]
[System.Runtime.CompilerServices.UnsafeValueType]
[StructLayout(LayoutKind.Sequential, Size = 16)]
unsafe struct _lldiv_t
{
    private Int64 data;
}

[Microsoft.VisualC.MiscellaneousBits(65)]
[Microsoft.VisualC.DebugInfoInPDBAttribute]
[System.Runtime.CompilerServices.NativeCppClass]
[StructLayout(LayoutKind.Sequential, Size = 8)]
unsafe struct _ldiv_t
{
    private Int32 data;
}

[Microsoft.VisualC.MiscellaneousBits(65)]
[Microsoft.VisualC.DebugInfoInPDBAttribute]
[System.Runtime.CompilerServices.NativeCppClass]
[StructLayout(LayoutKind.Sequential, Size = 24)]
unsafe struct _SECURITY_ATTRIBUTES
{
    private Int64 data;
}

[Microsoft.VisualC.MiscellaneousBits(65)]
[Microsoft.VisualC.DebugInfoInPDBAttribute]
[System.Runtime.CompilerServices.NativeCppClass]
[StructLayout(LayoutKind.Sequential, Size = 64)]
unsafe struct _TP_CALLBACK_ENVIRON_V1
{
    private Int64 data;
}

[Microsoft.VisualC.MiscellaneousBits(65)]
[Microsoft.VisualC.DebugInfoInPDBAttribute]
[System.Runtime.CompilerServices.NativeCppClass]
[StructLayout(LayoutKind.Sequential, Size = 4)]
unsafe struct HDC__
{
    private Int32 data;
}

/// <summary>
/// 36 bytes, which is nine 4-byte slots, yet only the first Int32 is declared.
/// </summary>
[Microsoft.VisualC.MiscellaneousBits(65)]
[Microsoft.VisualC.DebugInfoInPDBAttribute]
[System.Runtime.CompilerServices.NativeCppClass]
[System.Runtime.CompilerServices.UnsafeValueType]
[StructLayout(LayoutKind.Sequential, Size = 36)]
unsafe struct tm
{
    private Int32 data;
}

/// <summary>
/// Dewarping.SetInputParams and SetOutputParams cast their void* argument to a pointer to this
/// 24-byte type before passing it on.
/// </summary>
[Microsoft.VisualC.MiscellaneousBits(65)]
[Microsoft.VisualC.DebugInfoInPDBAttribute]
[System.Runtime.CompilerServices.NativeCppClass]
[StructLayout(LayoutKind.Sequential, Size = 24)]
unsafe struct tagBuffer
{
    private Int64 data;
}

[Microsoft.VisualC.MiscellaneousBits(65)]
[Microsoft.VisualC.DebugInfoInPDBAttribute]
[System.Runtime.CompilerServices.NativeCppClass]
[StructLayout(LayoutKind.Sequential, Size = 24)]
unsafe struct tagPROPVARIANT
{
    private Int64 data;
    /// <summary>
    /// Explicit layout with no fields: the Size alone reserves 24 bytes, the same as the enclosing
    /// struct.
    /// </summary>
    [Microsoft.VisualC.MiscellaneousBits(66)]
    [Microsoft.VisualC.DebugInfoInPDBAttribute]
    [System.Runtime.CompilerServices.NativeCppClass]
    [System.Runtime.CompilerServices.UnsafeValueType]
    [StructLayout(LayoutKind.Explicit, Size = 24)]
    internal unsafe struct Union
    {
        [Microsoft.VisualC.MiscellaneousBits(65)]
        [Microsoft.VisualC.DebugInfoInPDBAttribute]
        [System.Runtime.CompilerServices.NativeCppClass]
        [StructLayout(LayoutKind.Sequential, Size = 24)]
        internal unsafe struct Fields
        {
            private Int64 data;
        }
    }
}

[Microsoft.VisualC.MiscellaneousBits(65)]
[Microsoft.VisualC.DebugInfoInPDBAttribute]
[System.Runtime.CompilerServices.NativeCppClass]
[StructLayout(LayoutKind.Sequential, Size = 24)]
unsafe struct tagVARIANT
{
    private Int64 data;
    /// <summary>
    /// Same shape as tagPROPVARIANT.Union: 24 bytes reserved, no fields, and a nested Fields struct
    /// of the same size.
    /// </summary>
    [Microsoft.VisualC.MiscellaneousBits(66)]
    [Microsoft.VisualC.DebugInfoInPDBAttribute]
    [System.Runtime.CompilerServices.NativeCppClass]
    [System.Runtime.CompilerServices.UnsafeValueType]
    [StructLayout(LayoutKind.Explicit, Size = 24)]
    internal unsafe struct Union
    {
        [Microsoft.VisualC.MiscellaneousBits(65)]
        [Microsoft.VisualC.DebugInfoInPDBAttribute]
        [System.Runtime.CompilerServices.NativeCppClass]
        [StructLayout(LayoutKind.Sequential, Size = 24)]
        internal unsafe struct Fields
        {
            private Int64 data;
            /// <summary>
            /// A 16-byte explicit-layout block with no fields, nested inside the 24-byte Fields;
            /// its Record struct has the same 16 bytes.
            /// </summary>
            [Microsoft.VisualC.MiscellaneousBits(66)]
            [Microsoft.VisualC.DebugInfoInPDBAttribute]
            [System.Runtime.CompilerServices.NativeCppClass]
            [StructLayout(LayoutKind.Explicit, Size = 16)]
            internal unsafe struct InnerUnion
            {
                [Microsoft.VisualC.MiscellaneousBits(65)]
                [Microsoft.VisualC.DebugInfoInPDBAttribute]
                [System.Runtime.CompilerServices.NativeCppClass]
                [StructLayout(LayoutKind.Sequential, Size = 16)]
                internal unsafe struct Record
                {
                    private Int64 data;
                }
            }
        }
    }
}

/// <summary>
/// 48 bytes, of which the Int64 field covers the first 8.
/// </summary>
[Microsoft.VisualC.MiscellaneousBits(65)]
[Microsoft.VisualC.DebugInfoInPDBAttribute]
[System.Runtime.CompilerServices.NativeCppClass]
[StructLayout(LayoutKind.Sequential, Size = 48)]
unsafe struct tagMSG
{
    private Int64 data;
}
