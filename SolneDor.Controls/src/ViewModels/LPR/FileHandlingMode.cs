/*
 * Two file handling modes: import or export.
 */
namespace SolneDor.Controls.ViewModels.LPR
{
    public enum FileHandlingMode
    {
        IMPORT,
        EXPORT
    }
}
