/*
 * Declares the members of Excel's Sheets collection that the writer uses to count, fetch and add
 * worksheets. Indexes are 1-based VARIANTs, so either a number or a sheet name can be passed.
 */
using System;
using System.Collections;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace Microsoft.Office.Interop.Excel
{
    [Guid("000208D7-0000-0000-C000-000000000046")]
    [ComImport]
    public interface Sheets : IEnumerable
    {
        [DispId(118)]
        int Count
        {
            [DispId(118)]
            [MethodImpl(MethodImplOptions.InternalCall)]
            get;
        }


        /// <summary>
        /// Returns sheets as IDispatch objects, which callers cast to Worksheet.
        /// </summary>
        [DispId(170)]
        object this[[In][MarshalAs(UnmanagedType.Struct)] object Index]
        {
            [DispId(170)]
            [MethodImpl(MethodImplOptions.InternalCall)]
            [return: MarshalAs(UnmanagedType.IDispatch)]
            get;
        }

        /// <summary>
        /// Default member with DispId 0, offering the same lookup as the indexer above.
        /// </summary>
        [DispId(0)]
        [MethodImpl(MethodImplOptions.InternalCall)]
        [SpecialName]
        [return: MarshalAs(UnmanagedType.IDispatch)]
        object get__Default([In][MarshalAs(UnmanagedType.Struct)] object Index);


        /// <summary>
        /// LCIDConversion(4) makes the marshaller pass the locale ID as a fifth unmanaged argument
        /// after these four. Before and After cannot both be given; CreateNewWorkSheet passes only
        /// After to append a sheet at the end.
        /// </summary>
        [LCIDConversion(4)]
        [DispId(181)]
        [MethodImpl(MethodImplOptions.InternalCall)]
        [return: MarshalAs(UnmanagedType.IDispatch)]
        object Add([In][Optional][MarshalAs(UnmanagedType.Struct)] object Before, [In][Optional][MarshalAs(UnmanagedType.Struct)] object After, [In][Optional][MarshalAs(UnmanagedType.Struct)] object Count, [In][Optional][MarshalAs(UnmanagedType.Struct)] object Type);
    }
}
