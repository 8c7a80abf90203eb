// Stand-in for the strings of Lanratra's export designer that 061 reads: the names of its file filters.
namespace Lanratra.Export.Advanced.UI.Strings
{
    public static class TextResources
    {
        public static string strAdvExportConfigExportFiles => "Export configurations";

        public static string strAdvExportAllFiles => "All files";
    }
}
