// Stand-in for DevExpress.XtraPrinting.CsvExportOptionsEx (DevExpress.Printing.Core): the options that 061's report
// table hands to its grid view's CSV export (DevExpress.Xpf.Grid's TableView.ExportToCsv reads them).
using DevExpress.Export;

namespace DevExpress.XtraPrinting
{
    public class CsvExportOptionsEx
    {
        public ExportType ExportType { get; set; }

        public bool SkipEmptyRows { get; set; }

        public bool SkipEmptyColumns { get; set; }
    }
}
