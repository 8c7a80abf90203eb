/*
 * Declares the two members of Excel's Workbooks collection that the writer uses, Count and Add.
 */
using System;
using System.Collections;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace Microsoft.Office.Interop.Excel
{
    [Guid("000208DB-0000-0000-C000-000000000046")]
    [ComImport]
    [DefaultMember("_Default")]
    public partial interface Workbooks : IEnumerable
    {
        [DispId(118)]
        int Count
        {
            [DispId(118)]
            [MethodImpl(MethodImplOptions.InternalCall)]
            get;
        }


        /// <summary>
        /// Given Missing.Value as Template, this creates a workbook with the application's default
        /// sheets; LCIDConversion(1) passes the locale ID after Template.
        /// </summary>
        [LCIDConversion(1)]
        [DispId(181)]
        [return: MarshalAs(UnmanagedType.Interface)]
        [MethodImpl(MethodImplOptions.InternalCall)]
        Workbook Add([Optional][MarshalAs(UnmanagedType.Struct)][In] object Template);
    }
}
