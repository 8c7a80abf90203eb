/*
 * Declares a subset of Excel's COM Range object as an IDispatch interface: the default indexer,
 * AutoFit, size, font, alignment, wrapping and sub-range access. Calls go through IDispatch by
 * DispId, so left-out members do not shift the ones kept. Property values are VARIANTs typed as
 * object, which lets ints, doubles and bools be marshalled into them.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace Microsoft.Office.Interop.Excel
{
    [ComImport]
    [Guid("00020846-0000-0000-C000-000000000046")]
    [InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    public partial interface Range
    {
        /// <summary>
        /// Default member with DispId 0; both indexes are optional VARIANTs, so row and column may
        /// be given as numbers.
        /// </summary>
        [IndexerName("_Default")]
        [DispId(0)]
        object this[[In][Optional][MarshalAs(UnmanagedType.Struct)] object RowIndex, [In][Optional][MarshalAs(UnmanagedType.Struct)] object ColumnIndex]
        {
            [DispId(0)] [return: MarshalAs(UnmanagedType.Struct)]
            [MethodImpl(MethodImplOptions.InternalCall | MethodImplOptions.PreserveSig)]
            get;

            [DispId(0)]
            [param: In]
            [param: Optional]
            [param: MarshalAs(UnmanagedType.Struct)]
            [MethodImpl(MethodImplOptions.InternalCall | MethodImplOptions.PreserveSig)]
            set;
        }

        #region autofit

        /// <summary>
        /// Fits column widths or row heights to their content; FormatSheet calls it on whole
        /// columns and ignores the VARIANT result.
        /// </summary>
        [DispId(237)]
        [return: MarshalAs(UnmanagedType.Struct)]
        [MethodImpl(MethodImplOptions.InternalCall | MethodImplOptions.PreserveSig)]
        object AutoFit();
        #endregion autofit


        /// <summary>
        /// Applies to every column in the range; FormatRange sets it only for non-negative widths.
        /// </summary>
        [DispId(242)]
        object ColumnWidth
        {
            [DispId(242)]
            [return: MarshalAs(UnmanagedType.Struct)]
            [MethodImpl(MethodImplOptions.InternalCall | MethodImplOptions.PreserveSig)]
            get;
            [DispId(242)]
            [MethodImpl(MethodImplOptions.InternalCall | MethodImplOptions.PreserveSig)]
            [param: In]
            [param: MarshalAs(UnmanagedType.Struct)]
            set;
        }

        /// <summary>
        /// Read-only, so font changes are made in place on the returned object.
        /// </summary>
        [DispId(146)]
        Font Font
        {
            [DispId(146)]
            [return: MarshalAs(UnmanagedType.Interface)]
            [MethodImpl(MethodImplOptions.InternalCall | MethodImplOptions.PreserveSig)]
            get;
        }


        /// <summary>
        /// Receives an XlHAlign value cast to int.
        /// </summary>
        [DispId(136)]
        object HorizontalAlignment
        {
            [DispId(136)]
            [MethodImpl(MethodImplOptions.InternalCall | MethodImplOptions.PreserveSig)]
            [return: MarshalAs(UnmanagedType.Struct)]
            get;
            [DispId(136)]
            [param: MarshalAs(UnmanagedType.Struct)]
            [param: In]
            [MethodImpl(MethodImplOptions.InternalCall | MethodImplOptions.PreserveSig)]
            set;
        }


        /// <summary>
        /// Cell1 and Cell2 are VARIANTs that accept addresses such as "A1" or Range objects; Cell2
        /// may be omitted.
        /// </summary>
        [return: MarshalAs(UnmanagedType.Interface)]
        [DispId(197)]
        [MethodImpl(MethodImplOptions.InternalCall | MethodImplOptions.PreserveSig)]
        [SpecialName]
        Range get_Range([In][MarshalAs(UnmanagedType.Struct)] object Cell1, [In][Optional][MarshalAs(UnmanagedType.Struct)] object Cell2);



        /// <summary>
        /// Applies to every row in the range; FormatRange sets it only for non-negative heights.
        /// </summary>
        [DispId(272)]
        object RowHeight
        {
            [DispId(272)]
            [return: MarshalAs(UnmanagedType.Struct)]
            [MethodImpl(MethodImplOptions.InternalCall | MethodImplOptions.PreserveSig)]
            get;
            [DispId(272)]
            [param: MarshalAs(UnmanagedType.Struct)]
            [param: In]
            [MethodImpl(MethodImplOptions.InternalCall | MethodImplOptions.PreserveSig)]
            set;
        }


        /// <summary>
        /// Set from the settings' Wraptext flag for each formatted range.
        /// </summary>
        [DispId(276)]
        object WrapText
        {
            [DispId(276)]
            [MethodImpl(MethodImplOptions.InternalCall | MethodImplOptions.PreserveSig)]
            [return: MarshalAs(UnmanagedType.Struct)]
            get;
            [DispId(276)]
            [MethodImpl(MethodImplOptions.InternalCall | MethodImplOptions.PreserveSig)]
            [param: In]
            [param: MarshalAs(UnmanagedType.Struct)]
            set;
        }
    }
}
