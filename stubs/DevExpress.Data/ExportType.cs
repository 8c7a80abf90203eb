// Stand-in for DevExpress.Export.ExportType (DevExpress.Data): how a grid is exported. 061's report table asks for
// WYSIWYG, the rows as the grid shows them, the one kind the stand-in grid writes.
namespace DevExpress.Export
{
    public enum ExportType { WYSIWYG }
}
