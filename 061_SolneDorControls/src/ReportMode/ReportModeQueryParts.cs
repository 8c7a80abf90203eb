using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using SolneDor.Controls.ViewModels.ReportMode;

namespace SolneDor.Controls.ReportMode
{
    /// <summary>
    /// The sort and search part of report mode's query view (ReportModeQueryView), in its plainest form: the view's
    /// DataContext (the report mode window view model) flows into it; the query type chosen from its categories shows
    /// that type's query panel.
    /// </summary>
    public class SearchSort : UserControl
    {
        public SearchSort()
        {
            var queryTypes = new ComboBox();
            queryTypes.SetBinding(ItemsControl.ItemsSourceProperty, nameof(ReportModeWindowViewModel.CategoryNames));
            queryTypes.SetBinding(Selector.SelectedIndexProperty, new Binding(nameof(ReportModeWindowViewModel.SelectedQueryTypeIndex)) { Mode = BindingMode.TwoWay });
            var queryPanel = new ContentControl();
            queryPanel.SetBinding(ContentProperty, nameof(ReportModeWindowViewModel.QueryPanelToShow));
            Content = new StackPanel { Children = { queryTypes, queryPanel } };
        }
    }

    /// <summary>
    /// The execute part of report mode's query view (ReportModeQueryView), in its plainest form: the view's DataContext
    /// (the report mode window view model, with its start and export commands) flows into it.
    /// </summary>
    public class ReportModeQueryExecute : UserControl
    {
        public ReportModeQueryExecute()
        {
            var start = new Button { Content = "Start" };
            start.SetBinding(ButtonBase.CommandProperty, nameof(ReportModeWindowViewModel.ButtonStartCommand));
            var export = new Button { Content = "Export" };
            export.SetBinding(ButtonBase.CommandProperty, nameof(ReportModeWindowViewModel.ButtonExportCommand));
            Content = new StackPanel { Orientation = Orientation.Horizontal, Children = { start, export } };
        }
    }
}
