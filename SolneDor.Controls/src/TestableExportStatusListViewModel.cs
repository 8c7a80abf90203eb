/*
 * Subclass whose ShowStatusWindow override does nothing, so no window opens.
 */
namespace SolneDor.Controls
{
    public class TestableExportStatusListViewModel : ExportStatusListViewModel
    {
        public override void ShowStatusWindow()
        {

        }
    }
}
