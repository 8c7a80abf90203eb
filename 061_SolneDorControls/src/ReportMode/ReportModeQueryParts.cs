using System.Windows.Controls;

namespace SolneDor.Controls.ReportMode
{
    /// <summary>
    /// The sort and search part of report mode's query view (ReportModeQueryView), in its plainest form: the view's
    /// DataContext (the report mode window view model) flows into it.
    /// </summary>
    public class SearchSort : UserControl
    {
    }

    /// <summary>
    /// The execute part of report mode's query view (ReportModeQueryView), in its plainest form: the view's DataContext
    /// (the report mode window view model, with its start and export commands) flows into it.
    /// </summary>
    public class ReportModeQueryExecute : UserControl
    {
    }
}
