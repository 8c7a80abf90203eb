/*
 * Declares Windows Installer automation types as embedded COM interop interfaces identified by
 * their GUIDs, so MSI databases can be queried without a separate interop assembly. The interfaces
 * are dispatch-only, so each call goes through IDispatch using its DispId. Here they serve the
 * OpenView, Execute, Fetch and Record lookup sequence that reads an MSI property.
 */
using System;
using System.Collections;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
namespace WindowsInstaller
{
    [TypeIdentifier("000c1092-0000-0000-c000-000000000046", "WindowsInstaller.MsiInstallState")]
    public enum MsiInstallState
    {
        msiInstallStateNotUsed = -7,
        msiInstallStateBadConfig = -6,
        msiInstallStateIncomplete = -5,
        msiInstallStateSourceAbsent = -4,
        msiInstallStateInvalidArg = -2,
        msiInstallStateUnknown = -1,
        msiInstallStateBroken = 0,
        msiInstallStateAdvertised = 1,
        /// <summary>
        /// Advertised and Removed share the value 1, as in the Windows Installer API, so 1 maps to
        /// either name.
        /// </summary>
        msiInstallStateRemoved = 1,
        msiInstallStateAbsent = 2,
        msiInstallStateLocal = 3,
        msiInstallStateSource = 4,
        msiInstallStateDefault = 5
    }

    [InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    [DefaultMember("Item")]
    [Guid("000C1095-0000-0000-C000-000000000046")]
    [TypeIdentifier]
    [ComImport]
    public interface StringList : IEnumerable
    {
        /// <summary>
        /// DispId -4 is the standard new-enum member. The custom marshaler turns the returned
        /// IEnumVARIANT into an IEnumerator so that foreach works over the list.
        /// </summary>
        [DispId(-4)]
        [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
        [return: MarshalAs(UnmanagedType.CustomMarshaler, MarshalType = "System.Runtime.InteropServices.CustomMarshalers.EnumeratorToEnumVariantMarshaler, CustomMarshalers, Version=4.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a")]
        new IEnumerator GetEnumerator();
    }

    [Guid("000C109C-0000-0000-C000-000000000046")]
    [InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    [TypeIdentifier]
    [ComImport]
    public interface View
    {
        /// <summary>
        /// Params defaults to null for queries without ? placeholders.
        /// </summary>
        [DispId(1)]
        [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
        void Execute([In] [MarshalAs(UnmanagedType.Interface)] Record Params = null);

        /// <summary>
        /// Returns null once no rows remain, which callers test to detect an empty result.
        /// </summary>
        [DispId(2)]
        [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
        [return: MarshalAs(UnmanagedType.Interface)]
        Record Fetch();

        /// <summary>
        /// Ends the view's execution; releasing the COM object itself is a separate step via
        /// Marshal.FinalReleaseComObject.
        /// </summary>
        [DispId(4)]
        [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
        void Close();
    }

    [InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    [Guid("000C109D-0000-0000-C000-000000000046")]
    [TypeIdentifier]
    [ComImport]
    public interface Database
    {
        /// <summary>
        /// Sql is passed as a BSTR and uses the MSI SQL dialect, with backticks around table and
        /// column names.
        /// </summary>
        [DispId(3)]
        [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
        [return: MarshalAs(UnmanagedType.Interface)]
        View OpenView([In][MarshalAs(UnmanagedType.BStr)] string Sql);
    }

    [Guid("000C1093-0000-0000-C000-000000000046")]
    [InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    [TypeIdentifier]
    [ComImport]
    public interface Record
    {
        /// <summary>
        /// Query columns are numbered from 1, and the getter returns the field as a string.
        /// </summary>
        [IndexerName("StringData")]
        [DispId(1)]
        string this[[In] int Field]
        {
            [return: MarshalAs(UnmanagedType.BStr)]
            [DispId(1)]
            [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
            get;
            [DispId(1)]
            [param: In]
            [param: MarshalAs(UnmanagedType.BStr)]
            [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
            set;
        }

        [DispId(0)]
        int FieldCount
        {
            [DispId(0)]
            [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
            get;
        }
    }
}
