using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using SolneDor.Controls.ViewModels.ReportMode;
using SolneDor.TextResources;

namespace SolneDor.Controls.ReportMode
{
    /// <summary>
    /// The sort and search part of report mode's query view (ReportModeQueryView), in its plainest form: the view's
    /// DataContext (the report mode window view model) flows into it. A template chosen from the stored ones loads its
    /// range, query type and items (the choice runs ReportTemplateSelectedCommand, which reads Templates.SelectedEntry);
    /// the query can be saved as a template and the chosen one deleted, by users who may (TemplateButtonsVisible). The
    /// query type chosen from its categories shows that type's query panel.
    /// </summary>
    public class SearchSort : UserControl
    {
        public SearchSort()
        {
            var templates = new ComboBox { DisplayMemberPath = nameof(TemplateViewModel.Text) };
            templates.SetBinding(ItemsControl.ItemsSourceProperty, "Templates.Elements");
            templates.SetBinding(Selector.SelectedItemProperty, new Binding("Templates.SelectedEntry") { Mode = BindingMode.TwoWay });
            templates.SelectionChanged += (sender, e) => (DataContext as ReportModeWindowViewModel)?.ReportTemplateSelectedCommand.Execute(null);
            var save = ReportModeQueryExecute.CommandButton(Resource1.ReportModeUseAsTemplate, nameof(ReportModeWindowViewModel.ButtonSaveQueryCommand));
            var delete = ReportModeQueryExecute.CommandButton(Resource1.Delete, nameof(ReportModeWindowViewModel.ButtonDeleteQueryCommand));
            foreach (var button in new[] { save, delete })
                button.SetBinding(VisibilityProperty, new Binding(nameof(ReportModeWindowViewModel.TemplateButtonsVisible)) { Converter = ValueConverters.DefaultBooleanToVisibilityConverter });
            var queryTypes = new ComboBox();
            queryTypes.SetBinding(ItemsControl.ItemsSourceProperty, nameof(ReportModeWindowViewModel.CategoryNames));
            queryTypes.SetBinding(Selector.SelectedIndexProperty, new Binding(nameof(ReportModeWindowViewModel.SelectedQueryTypeIndex)) { Mode = BindingMode.TwoWay });
            var queryPanel = new ContentControl();
            queryPanel.SetBinding(ContentProperty, nameof(ReportModeWindowViewModel.QueryPanelToShow));
            Content = new StackPanel { Children = { templates, new WrapPanel { Children = { save, delete } }, queryTypes, queryPanel } };
        }
    }

    /// <summary>
    /// The execute part of report mode's query view (ReportModeQueryView), in its plainest form: the view's DataContext
    /// (the report mode window view model) flows into it. It sets the range to the last day or week, starts and
    /// exports the query, shows the results flat or grouped, and expands or collapses all groups (ReportModeTable
    /// follows ToggleAllClicked).
    /// </summary>
    public class ReportModeQueryExecute : UserControl
    {
        public ReportModeQueryExecute()
        {
            Content = new WrapPanel
            {
                Children =
                {
                    CommandButton(Resource1.DeviceManagementInformation_TimeRange_OneDay, nameof(ReportModeWindowViewModel.ButtonOneDayCommand)),
                    CommandButton(Resource1.DeviceManagementInformation_TimeRange_OneWeek, nameof(ReportModeWindowViewModel.ButtonOneWeekCommand)),
                    CommandButton("Start", nameof(ReportModeWindowViewModel.ButtonStartCommand)),
                    CommandButton("Export", nameof(ReportModeWindowViewModel.ButtonExportCommand)),
                    CommandButton(Resource1.ShowFlatList, nameof(ReportModeWindowViewModel.ShowFlatListCommand)),
                    CommandButton(Resource1.ShowGroupedList, nameof(ReportModeWindowViewModel.ShowGroupedListCommand)),
                    CommandButton(Resource1.Expand_Collapse_All, nameof(ReportModeWindowViewModel.ToggleAllCommand)),
                }
            };
        }

        /// <summary>A button with this caption that runs the view model's command of this name.</summary>
        internal static Button CommandButton(string caption, string command)
        {
            var button = new Button { Content = caption };
            button.SetBinding(ButtonBase.CommandProperty, command);
            return button;
        }
    }
}
