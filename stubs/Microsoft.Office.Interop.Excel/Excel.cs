// Stand-in for the Office Excel interop assembly (Microsoft.Office.Interop.Excel): only the
// members that the project's files call. Excel is a COM server that can't be had here; creating
// the application fails as on a machine without Excel, which the callers handle.
using System;
using System.Runtime.InteropServices;

// Marks the assembly as the interop assembly of the Excel type library, so that callers can embed
// its types (EmbedInteropTypes), as they did with the real one.
[assembly: ImportedFromTypeLib("Excel")]
[assembly: Guid("00020813-0000-0000-C000-000000000046")]

namespace Microsoft.Office.Interop.Excel
{
    [ComImport]
    [Guid("000208D5-0000-0000-C000-000000000046")]
    [CoClass(typeof(ApplicationClass))]
    [InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    public interface Application
    {
        bool Visible { get; set; }
        bool ScreenUpdating { get; set; }
        string Version { get; }
        Workbooks Workbooks { get; }
        Window ActiveWindow { get; }
        void Quit();
    }

    [ComImport]
    [Guid("00024500-0000-0000-C000-000000000046")]
    public class ApplicationClass
    {
    }

    public partial interface Workbooks
    {
        [DispId(1923)]
        Workbook Open([In] string Filename);
    }

    public partial interface Range
    {
        [DispId(118)]
        int Count { get; }

        [DispId(238)]
        Range Cells { get; }

        [DispId(258)]
        Range Rows { get; }

        [DispId(241)]
        Range Columns { get; }

        [DispId(1388)]
        object Value2 { get; set; }

        [DispId(6)]
        dynamic Value { get; }
    }

    [ComImport]
    [Guid("00020893-0000-0000-C000-000000000046")]
    [InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    public interface Window
    {
        int SplitRow { get; set; }
        int SplitColumn { get; set; }
        bool FreezePanes { get; set; }
    }

    [ComImport]
    [Guid("000208DA-0000-0000-C000-000000000046")]
    [InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    public interface Workbook
    {
        Sheets Worksheets { get; }

        void Close([Optional] object SaveChanges, [Optional] object Filename, [Optional] object RouteWorkbook);

        void SaveAs([Optional] object Filename, [Optional] object FileFormat, [Optional] object Password,
            [Optional] object WriteResPassword, [Optional] object ReadOnlyRecommended, [Optional] object CreateBackup,
            [Optional] XlSaveAsAccessMode AccessMode, [Optional] object ConflictResolution,
            [Optional] object AddToMru, [Optional] object TextCodepage, [Optional] object TextVisualLayout, [Optional] object Local);
    }

    [ComImport]
    [Guid("000208D8-0000-0000-C000-000000000046")]
    [InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    public interface Worksheet
    {
        string Name { get; set; }
        Range Cells { get; }
        Range Rows { get; }
        Range Columns { get; }
        Range UsedRange { get; }

        /// <summary>The range spanning from Cell1 to Cell2.</summary>
        Range get_Range(object Cell1, object Cell2);
    }

    public enum XlHAlign
    {
        xlHAlignLeft = -4131
    }

    public enum XlFileFormat
    {
        xlExcel8 = 56
    }

    public enum XlSaveAsAccessMode
    {
        xlNoChange = 1
    }

    public enum XlSaveConflictResolution
    {
        xlLocalSessionChanges = 2
    }

    public enum XlRangeValueDataType
    {
        xlRangeValueDefault = 10
    }
}
