/*
 * Builds and drives five WPF toolkit charts (line, pie, column, area, bar) that plot the counts of
 * every checked query, stacked in one Grid inside ChartControl so that visibility alone decides
 * which one shows. CreateCharts turns each checked query's rows into series through GetChartData
 * and merges the rows into NewQueryVm.Data, so SetQuerysVm and SetNewQueryVm must be called first.
 * On the first wheel step, zooming reshapes a chart's visual tree: the plot area moves into a
 * ScrollViewer and is then widened, or heightened for bars. Fields such as StandardWidth,
 * IsStandardWidth and the CurrentWidth values carry the zoom state between calls. A colour chosen
 * from a legend click rebuilds every chart and zooms the new ones again once they load.
 */
using SolneDor.Base;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.DataVisualization;
using System.Windows.Controls.DataVisualization.Charting;
using System.Windows.Controls.DataVisualization.Charting.Primitives;
using System.Windows.Data;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Markup;
using System.Windows.Media;
using System.Windows.Shapes;
using Xceed.Wpf.Toolkit;

namespace SolneDor.Controls
{
    /// <summary>
    /// Bindable state lives in dependency properties. The chart instances, the grid and the zoom
    /// sizes are plain fields that ChangeWidthToNaN and CreateCharts replace or reset.
    /// </summary>
    public class CountingTabControlViewModel : DependencyObject
    {
        /// <summary>
        /// Invoked once, on the next Loaded of a chart whose zoom was reset by a double click,
        /// through CallOnLoaded registered as ChartLoadedEvent.
        /// </summary>
        public Action ZoomToStandardFinished;
        /// <summary>
        /// Plot-area height of the bar chart, captured on its first zoom step. Zooming out stops at
        /// this height, and the bar double click returns the area to auto height.
        /// </summary>
        private double StandardHeightBar = 0;
        /// <summary>
        /// Kept in a field so the same delegate instance can be added on double click and removed
        /// again in CallOnLoaded.
        /// </summary>
        private RoutedEventHandler ChartLoadedEvent;
        /// <summary>
        /// Plot-area width captured on the first horizontal zoom step. It is shared by the line,
        /// column and area charts and is also written by SetStandardWidth.
        /// </summary>
        private double StandardWidth;
        /// <summary>
        /// Last zoomed width for each chart kind, chosen by the type of the chart's first series.
        /// Zero means no stored zoom, so the re-apply paths never enlarge the area.
        /// </summary>
        private double CurrentWidthLine;
        private double CurrentWidthColumn;
        private double CurrentWidthArea;
        /// <summary>
        /// Bar-chart counterpart of the CurrentWidth fields; it holds the last zoomed plot-area
        /// height.
        /// </summary>
        private double CurrentHeight;


        /// <summary>
        /// Bound by the view to show the charts. CreateCharts and ChangeWidthToNaN assign a new
        /// UserControl, and because this is a dependency property, the binding picks up the
        /// replacement.
        /// </summary>
        public static readonly DependencyProperty ChartControlProperty =
            DependencyProperty.Register(nameof(ChartControl), typeof(UserControl), typeof(CountingTabControlViewModel));

        public static readonly DependencyProperty SelectedTabProperty =
            DependencyProperty.Register(nameof(SelectedTab), typeof(int), typeof(CountingTabControlViewModel), new UIPropertyMetadata(0));

        /// <summary>
        /// Changes run OnPropertyTab, which forwards the new value to SelectionChanged subscribers.
        /// </summary>
        public static readonly DependencyProperty SelectChartTabProperty =
            DependencyProperty.Register(nameof(SelectChartTab), typeof(bool), typeof(CountingTabControlViewModel), new UIPropertyMetadata(false, OnPropertyTab));

        //Grid to fit all Charts in
        private Grid ChartGrid = new Grid();

        /// <summary>
        /// These fields are reassigned by ChangeWidthToNaN, and by CreateCharts when nothing is
        /// checked. A reference taken earlier then points at a chart that is no longer in
        /// ChartGrid.
        /// </summary>
        public Chart ChartElementLine = new Chart();
        public Chart ChartElementPie = new Chart();
        public Chart ChartElementColumn = new Chart();
        public Chart ChartElementArea = new Chart();
        public Chart ChartElementBar = new Chart();
        /// <summary>
        /// True until the first zoom step of the bar chart stores StandardHeightBar. It is set back
        /// to true when the area returns to its auto height.
        /// </summary>
        private bool IsStandardHeightBar = true;
        /// <summary>
        /// Plays the same role as IsStandardHeightBar for the horizontal zoom of the line, column
        /// and area charts, which all share this one flag.
        /// </summary>
        private bool IsStandardWidth = true;
        public QuerysViewModel QuerysVm { get; protected set; }
        /// <summary>
        /// Raised with the SelectChartTab value whenever that property changes.
        /// </summary>
        public event SelectedEventChangedHandler SelectionChanged;

        public NewQueryViewModel NewQueryVm { get; protected set; }
        public void SetQuerysVm(QuerysViewModel vm)
        {
            QuerysVm = vm;
        }
        public void SetNewQueryVm(NewQueryViewModel vm)
        {
            NewQueryVm = vm;
        }

        public delegate void SelectedEventChangedHandler(bool EnablePrint);

        /// <summary>
        /// Legend item last clicked in ChooseColor. Picker_SelectedColorChanged reads its content
        /// to find the query whose colour changes.
        /// </summary>
        private LegendItem legendItem;

        /// <summary>
        /// Prevents a second picker from being added while one is still in ChartGrid.
        /// </summary>
        private bool ColorPickerIsOpen = false;

        /// <summary>
        /// Builds the five charts and places them in ChartControl before any query data exists. The
        /// loaded-handler delegate is created once here so it can be reused.
        /// </summary>
        public CountingTabControlViewModel()
        {
            ChartControl = new UserControl();
            BuildChartElements();
            ChartLoadedEvent = new RoutedEventHandler(CallOnLoaded);
        }

        ///<value> Controlelement for the Charts</value>
        public UserControl ChartControl
        {
            get { return (UserControl)GetValue(ChartControlProperty); }
            set { SetValue(ChartControlProperty, value); }
        }

        ///<value> int for changing tabs</value>
        public int SelectedTab
        {
            get { return (int)GetValue(SelectedTabProperty); }
            set { SetValue(SelectedTabProperty, value); }
        }

        /// <value> Set to <c>true</c> if the Chart Tab has been selected.</value>
        public bool SelectChartTab
        {
            get { return (bool)GetValue(SelectChartTabProperty); }
            set { SetValue(SelectChartTabProperty, value); }
        }

        /// <summary>
        /// Static property-changed callback required by the dependency-property metadata; it
        /// recovers the instance from source.
        /// </summary>
        private static void OnPropertyTab(DependencyObject source, DependencyPropertyChangedEventArgs e)
        {
            if (source is CountingTabControlViewModel vm)
            {
                vm.RaiseEnablePrintChanged();
            }
        }

        /// <summary>
        /// Passes the current SelectChartTab value, so subscribers learn whether the chart tab is
        /// now selected. Nothing happens when there are no subscribers.
        /// </summary>
        private void RaiseEnablePrintChanged()
        {
            if (SelectionChanged != null)
            {
                SelectionChanged(SelectChartTab);
            }
        }

        /// <summary>
        /// Creates the series of all checked queries and adds them to the Charts
        /// </summary>
        public void CreateCharts()
        {
            // Old series are dropped first so that each call shows only the queries that are
            // currently checked.
            ChartElementLine.Series.Clear();
            ChartElementColumn.Series.Clear();
            ChartElementPie.Series.Clear();
            ChartElementArea.Series.Clear();
            ChartElementBar.Series.Clear();
            // NewQueryVm.Data becomes the merge of all checked queries' rows. GetChartData reads
            // its first row to line up later queries, and ZoomCharts uses its count as the zoom
            // step.
            NewQueryVm.Data.Clear();
            bool isFirstQuery = true;
            bool anyChecked = false;
            foreach (CheckableViewModel<NewQueryViewModel> query in QuerysVm.Querys)
            {
                if (query.IsChecked)
                {
                    string format = string.Empty;
                    anyChecked = true;
                    // The rows are copied before GetChartData runs, so for the first checked query
                    // the first merged row is its own and the time shift comes out zero.
                    foreach (Tuple<string, string, DateTime, DateTime, long, Tuple<System.Drawing.Color>> tuple in query.Value.Data)
                    {
                        NewQueryVm.Data.Add(tuple);
                    }
                    ObservableCollection<Tuple<DateTime, long>> chartData = new ObservableCollection<Tuple<DateTime, long>>();
                    ObservableCollection<Tuple<DateTime, long>> lineData = new ObservableCollection<Tuple<DateTime, long>>();
                    // With averaging on and exactly one row, that single value is drawn as a flat
                    // segment from the row's start time (Item3) to its end time (Item4). The line
                    // and area charts use this; column, bar and pie keep the per-row data.
                    if (query.Value.AverageIsChecked && query.Value.Data.Count == 1)
                    {
                        foreach (Tuple<string, string, DateTime, DateTime, long, Tuple<System.Drawing.Color>> tuple in query.Value.Data)
                        {
                            lineData.Add(new Tuple<DateTime, long>(tuple.Item3, tuple.Item5));
                            lineData.Add(new Tuple<DateTime, long>(tuple.Item4, tuple.Item5));
                        }
                    }
                    else
                    {
                        lineData = GetChartData(query.Value.Data);
                    }
                    chartData = GetChartData(query.Value.Data);
                    // Picks the display format from the query's period: "t" (short time) for
                    // minutes, "d" (short date) for days, and day, month, year plus hour for
                    // hours. Any other period leaves the format empty.
                    if (query.Value.PeriodTime == NewQueryViewModel.Period.MINUTES)
                    {
                        format = "t";
                    }
                    if (query.Value.PeriodTime == NewQueryViewModel.Period.DAYS)
                    {
                        format = "d";
                    }
                    if (query.Value.PeriodTime == NewQueryViewModel.Period.HOURS)
                    {
                        format = "dd.MM.yyyy HH";
                    }

                    // Every series binds Item1 (time) as the independent value and Item2 (count)
                    // as the dependent value of the Tuple rows.
                    LineSeries lineSeries = new LineSeries();
                    lineSeries.Title = query.Value.QueryName;
                    lineSeries.ItemsSource = lineData;
                    lineSeries.DependentValueBinding = new Binding("Item2");
                    lineSeries.IndependentValueBinding = new Binding("Item1");
                    // The point background takes the query's colour. A null template leaves the
                    // points without their own visual, so only the line is drawn.
                    lineSeries.DataPointStyle = new Style();
                    lineSeries.DataPointStyle.Setters.Add(new Setter { Property = Control.BackgroundProperty, Value = new SolidColorBrush(ConvertToMediaColor(query.Value.ForegroundColor)) });
                    lineSeries.DataPointStyle.Setters.Add(new Setter { Property = Control.TemplateProperty, Value = null });
                    // A left click on a legend entry opens the colour picker through ChooseColor.
                    // The pie chart gets no such setter.
                    Style lineLegendStyle = new Style();
                    lineLegendStyle.Setters.Add(new EventSetter(UIElement.MouseLeftButtonDownEvent, new MouseButtonEventHandler(ChooseColor)));
                    lineSeries.LegendItemStyle = lineLegendStyle;

                    PieSeries pieSeries = new PieSeries();
                    pieSeries.Title = query.Value.QueryName;
                    pieSeries.ItemsSource = chartData;
                    pieSeries.IndependentValueBinding = new Binding("Item1");
                    pieSeries.DependentValueBinding = new Binding("Item2");
                    pieSeries.DependentValueBinding.StringFormat = format;
                    // The pie legend needs its own template so the entry text, which is the
                    // slice's time value, is shown with the period format. The XAML is assembled
                    // as text because the format is spliced into the binding's StringFormat; it is
                    // then parsed with XamlReader.
                    string legendTemplate = "<ControlTemplate xmlns='http://schemas.microsoft.com/winfx/2006/xaml/presentation' xmlns:datavis ='clr-namespace:System.Windows.Controls.DataVisualization;assembly=System.Windows.Controls.DataVisualization.Toolkit' xmlns:chart ='clr-namespace:System.Windows.Controls.DataVisualization.Charting;assembly=System.Windows.Controls.DataVisualization.Toolkit' TargetType=\"chart:LegendItem\">";
                    legendTemplate += "<Border Background=\"{TemplateBinding Background}\" BorderBrush=\"{TemplateBinding BorderBrush}\" BorderThickness=\"{TemplateBinding BorderThickness}\">";
                    legendTemplate += "<StackPanel Name=\"Panel\" Orientation=\"Horizontal\">";
                    legendTemplate += "<Rectangle  Width=\"8\" Height=\"8\" StrokeThickness=\"1\" Margin=\"0,0,3,0\" Fill=\"{Binding Background}\" Stroke=\"{Binding BorderBrush}\"/>";
                    legendTemplate += "<datavis:Title Content=\"{TemplateBinding Content}\">";
                    legendTemplate += "<TextBlock Text=\"{Binding RelativeSource={RelativeSource TemplatedParent}, Path=Content, StringFormat=" + format + "}\"/>";
                    legendTemplate += "</datavis:Title>";
                    legendTemplate += "</StackPanel>";
                    legendTemplate += "</Border>";
                    legendTemplate += "</ControlTemplate>";
                    pieSeries.LegendItemStyle = new Style();
                    pieSeries.LegendItemStyle.Setters.Add(new Setter { Property = Control.TemplateProperty, Value = (ControlTemplate)XamlReader.Parse(legendTemplate) });

                    // Column, area and bar series repeat the line setup. The area series reads
                    // lineData like the line chart; the column and bar series read chartData.
                    ColumnSeries columnSeries = new ColumnSeries();
                    columnSeries.Title = query.Value.QueryName;
                    columnSeries.ItemsSource = chartData;
                    columnSeries.DependentValueBinding = new Binding("Item2");
                    columnSeries.DependentValueBinding.StringFormat = format;
                    columnSeries.IndependentValueBinding = new Binding("Item1");
                    columnSeries.DataPointStyle = new Style();
                    columnSeries.DataPointStyle.Setters.Add(new Setter { Property = Control.BackgroundProperty, Value = new SolidColorBrush(ConvertToMediaColor(query.Value.ForegroundColor)) });
                    Style columnLegendStyle = new Style();
                    columnLegendStyle.Setters.Add(new EventSetter(UIElement.MouseLeftButtonDownEvent, new MouseButtonEventHandler(ChooseColor)));
                    columnSeries.LegendItemStyle = columnLegendStyle;

                    AreaSeries areaSeries = new AreaSeries();
                    areaSeries.Title = query.Value.QueryName;
                    areaSeries.ItemsSource = lineData;
                    areaSeries.DependentValueBinding = new Binding("Item2");
                    areaSeries.DependentValueBinding.StringFormat = format;
                    areaSeries.IndependentValueBinding = new Binding("Item1");
                    areaSeries.DataPointStyle = new Style();
                    areaSeries.DataPointStyle.Setters.Add(new Setter { Property = Control.BackgroundProperty, Value = new SolidColorBrush(ConvertToMediaColor(query.Value.ForegroundColor)) });
                    areaSeries.DataPointStyle.Setters.Add(new Setter { Property = Control.TemplateProperty, Value = null });
                    Style areaLegendStyle = new Style();
                    areaLegendStyle.Setters.Add(new EventSetter(UIElement.MouseLeftButtonDownEvent, new MouseButtonEventHandler(ChooseColor)));
                    areaSeries.LegendItemStyle = areaLegendStyle;

                    BarSeries barSeries = new BarSeries();
                    barSeries.Title = query.Value.QueryName;
                    barSeries.ItemsSource = chartData;
                    barSeries.DependentValueBinding = new Binding("Item2");
                    barSeries.DependentValueBinding.StringFormat = format;
                    barSeries.IndependentValueBinding = new Binding("Item1");
                    barSeries.DataPointStyle = new Style();
                    barSeries.DataPointStyle.Setters.Add(new Setter { Property = Control.BackgroundProperty, Value = new SolidColorBrush(ConvertToMediaColor(query.Value.ForegroundColor)) });
                    Style barLegendStyle = new Style();
                    barLegendStyle.Setters.Add(new EventSetter(UIElement.MouseLeftButtonDownEvent, new MouseButtonEventHandler(ChooseColor)));
                    barSeries.LegendItemStyle = barLegendStyle;

                    // Only the first checked query creates axes, and its format labels the shared
                    // category axis for every later query. The pie chart has no axes.
                    if (isFirstQuery)
                    {
                        ChartElementLine.Axes.Clear();
                        ChartElementArea.Axes.Clear();
                        ChartElementBar.Axes.Clear();
                        ChartElementColumn.Axes.Clear();
                        // The series type decides the axis orientation in CreateAxe: horizontal at
                        // the bottom for line, area and column, vertical at the left for bar.
                        ChartElementLine.Axes.Add(CreateAxe(format, lineSeries.GetType()));
                        ChartElementArea.Axes.Add(CreateAxe(format, areaSeries.GetType()));
                        ChartElementBar.Axes.Add(CreateAxe(format, barSeries.GetType()));
                        ChartElementColumn.Axes.Add(CreateAxe(format, columnSeries.GetType()));
                        isFirstQuery = false;
                    }
                    // Line, area and column share the horizontal wheel and double-click handlers.
                    // The bar chart uses its own handlers because its category axis is vertical
                    // and it zooms height instead of width.
                    ChartElementLine.PreviewMouseWheel += ChartElementLine_MouseWheel;
                    ChartElementLine.MouseDoubleClick += ChartElementLine_MouseDoubleClick;
                    // Each series triggers the automatic zoom when it loads; the zoom only acts on
                    // the chart that is visible at that moment.
                    lineSeries.Loaded += ChartElementLine_Loaded;
                    ChartElementArea.PreviewMouseWheel += ChartElementLine_MouseWheel;
                    ChartElementArea.MouseDoubleClick += ChartElementLine_MouseDoubleClick;
                    areaSeries.Loaded += ChartElementArea_Loaded;
                    ChartElementColumn.PreviewMouseWheel += ChartElementLine_MouseWheel;
                    ChartElementColumn.MouseDoubleClick += ChartElementLine_MouseDoubleClick;
                    columnSeries.Loaded += ChartElementColumn_Loaded;
                    ChartElementBar.PreviewMouseWheel += ChartElementBar_PreviewMouseWheel;
                    ChartElementBar.MouseDoubleClick += ChartElementBar_MouseDoubleClick;
                    barSeries.Loaded += ChartElementBar_LoadedZoom;
                    ChartElementLine.Series.Add(lineSeries);
                    ChartElementColumn.Series.Add(columnSeries);
                    ChartElementPie.Series.Add(pieSeries);
                    ChartElementArea.Series.Add(areaSeries);
                    ChartElementBar.Series.Add(barSeries);
                }
            }
            // With nothing checked, all charts, the grid and ChartControl are replaced, so no
            // restructured visual tree or fixed size from zooming survives. The previous
            // visibilities are copied over so the same chart kind stays selected.
            if (!anyChecked)
            {
                Visibility lineVisible = ChartElementLine.Visibility;
                Visibility areaVisible = ChartElementArea.Visibility;
                Visibility pieVisible = ChartElementPie.Visibility;
                Visibility columnVisible = ChartElementColumn.Visibility;
                Visibility barVisible = ChartElementBar.Visibility;

                ChartElementLine = new Chart();
                ChartElementArea = new Chart();
                ChartElementBar = new Chart();
                ChartElementColumn = new Chart();
                ChartElementPie = new Chart();
                ChartGrid = new Grid();
                ChartControl = new UserControl();

                BuildChartElements();

                ChartElementArea.Visibility = areaVisible;
                ChartElementBar.Visibility = barVisible;
                ChartElementColumn.Visibility = columnVisible;
                ChartElementLine.Visibility = lineVisible;
                ChartElementPie.Visibility = pieVisible;
                IsStandardWidth = true;
            }
        }

        /// <summary>
        /// Loaded handlers of the series. Only the visible chart is zoomed, and an exception during
        /// zooming only resets the wait cursor that ZoomCharts set.
        /// </summary>
        private void ChartElementBar_LoadedZoom(object sender, RoutedEventArgs e)
        {
            if (ChartElementBar.IsVisible)
            {
                try
                {
                    ZoomCharts(ChartElementBar, e);
                }
                catch (Exception)
                {
                    DelegateUtils.ResetWaitCursor();
                }
            }
        }

        private void ChartElementColumn_Loaded(object sender, RoutedEventArgs e)
        {
            if (ChartElementColumn.IsVisible)
            {
                try
                {
                    ZoomCharts(ChartElementColumn, e);
                }
                catch (Exception)
                {
                    DelegateUtils.ResetWaitCursor();
                }
            }
        }

        private void ChartElementArea_Loaded(object sender, RoutedEventArgs e)
        {
            if (ChartElementArea.IsVisible)
            {
                try
                {
                    ZoomCharts(ChartElementArea, e);
                }
                catch (Exception)
                {
                    DelegateUtils.ResetWaitCursor();
                }
            }
        }

        private void ChartElementLine_Loaded(object sender, RoutedEventArgs e)
        {
            if (ChartElementLine.IsVisible)
            {
                try
                {
                    ZoomCharts(ChartElementLine, e);
                }
                catch (Exception)
                {
                    DelegateUtils.ResetWaitCursor();
                }
            }
        }

        /// <summary>
        /// Zooms the Chart step by step until the labels of the category axis no longer have to be staggered.
        /// </summary>
        /// <param name="chart"></param>
        /// <param name="e"></param>
        private void ZoomCharts(Chart chart, RoutedEventArgs e)
        {
            // The cursor is reset at the end of this method, or in the callers' catch blocks if
            // any step throws.
            DelegateUtils.SetWaitCursor();
            // The synthetic wheel delta grows with each pass. With 12 merged rows, the horizontal
            // charts widen by 12, then 24, then 36 pixels, because ChartElementLine_MouseWheel
            // uses the delta as the step when Timestamp is zero. The bar handler ignores the
            // delta's size and always adds 70.
            int zoomStep = 1;
            MouseWheelEventArgs wheelArgs = new MouseWheelEventArgs(Mouse.PrimaryDevice, 0, NewQueryVm.Data.Count * zoomStep);
            wheelArgs.RoutedEvent = e.RoutedEvent;
            // The plot area is the EdgePanel named ChartArea. If several match, the last one wins;
            // if none does, the new detached panel makes the lookups below fail.
            List<EdgePanel> chartEdgeList = new List<EdgePanel>(chart.GetVisualDescendents<EdgePanel>());
            EdgePanel area = new EdgePanel();
            foreach (EdgePanel edgePanel in chartEdgeList)
            {
                if (edgePanel.Name == "ChartArea")
                {
                    area = edgePanel;
                }
            }
            //Panel that holds the labels of the category axis
            Panel labelPanel = (VisualTreeHelper.GetChild(area.GetVisualDescendent<CategoryAxis>(), 0) as Grid).Children[1] as Panel;
            bool labelsInOneRow = false;
            // Each pass compares the positions of two neighbouring labels, then zooms one more
            // step and lays out again. This repeats until the labels no longer alternate between
            // two rows.
            do
            {
                AxisLabel label = null;
                Point labelPosition = new Point();
                Point previousLabelPosition = new Point();
                foreach (object child in labelPanel.Children)
                {
                    if (child.GetType() == typeof(AxisLabel))
                    {
                        AxisLabel previousLabel = label;
                        label = child as AxisLabel;
                        // Forces layout of the label so its screen position reflects the previous
                        // zoom step.
                        label.UpdateLayout();
                        labelPosition = label.PointToScreen(new Point(0, 0));
                        if (previousLabel != null)
                        {
                            previousLabelPosition = previousLabel.PointToScreen(new Point(0, 0));
                        }
                        // A previous label position still at the origin counts as unset, so the
                        // comparison starts from the second label. Because of the break, only the
                        // first usable pair is checked.
                        if (previousLabelPosition.X != 0 && previousLabelPosition.Y != 0)
                        {
                            double labelCoordinate = 0;
                            double previousCoordinate = 0;
                            // On the horizontal axis of line, area and column charts, labels sit
                            // in one row when their Y matches. On the bar chart's vertical axis,
                            // they line up when their X matches.
                            if (chart.Series[0].GetType() != typeof(BarSeries))
                            {
                                labelCoordinate = labelPosition.Y;
                                previousCoordinate = previousLabelPosition.Y;
                            }
                            else
                            {
                                labelCoordinate = labelPosition.X;
                                previousCoordinate = previousLabelPosition.X;
                            }
                            if (labelCoordinate == previousCoordinate)
                            {
                                labelsInOneRow = true;
                            }
                            break;
                        }
                    }
                }
                // With fewer than two labels there is nothing to stagger, so the loop ends after
                // this step.
                if (labelPanel.Children.OfType<AxisLabel>().Count() < 2)
                {
                    labelsInOneRow = true;
                }
                // A zoom step is applied even on the pass that found the labels in one row.
                wheelArgs = new MouseWheelEventArgs(Mouse.PrimaryDevice, 0, NewQueryVm.Data.Count * zoomStep);
                wheelArgs.RoutedEvent = e.RoutedEvent;
                if (chart.Series[0].GetType() != typeof(BarSeries))
                {
                    ChartElementLine_MouseWheel(chart, wheelArgs);
                }
                else
                {
                    ChartElementBar_PreviewMouseWheel(chart, wheelArgs);
                }
                zoomStep++;
                // Layout is updated before the next pass so the label positions are measured at
                // the new size.
                chart.UpdateLayout();
            } while (!labelsInOneRow);
            DelegateUtils.ResetWaitCursor();
        }

        /// <summary>
        /// Calls ChartZoom to fit the Chart in the Standard size.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void CallOnLoaded(object sender, RoutedEventArgs e)
        {
            // Runs once: it raises ZoomToStandardFinished and then detaches itself, so later loads
            // of the same chart do not raise it again.
            Chart chart = sender as Chart;
            if (ZoomToStandardFinished != null)
            {
                ZoomToStandardFinished();
            }
            //Deregister Handler
            chart.Loaded -= ChartLoadedEvent;
        }

        /// <summary>
        /// Resets the Height and Tells the ChartZoom to set a standard height
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        public void ChartElementBar_MouseDoubleClick(Object sender, MouseButtonEventArgs e)
        {
            // A real double click always passes event args, so this runs whenever the user
            // double-clicks the bar chart.
            if (IsStandardHeightBar == false || e != null)
            {
                IsStandardHeightBar = true;
                Chart chart = sender as Chart;
                List<EdgePanel> chartEdgeList = new List<EdgePanel>(chart.GetVisualDescendents<EdgePanel>());
                //Get AxisArea
                EdgePanel area = new EdgePanel();
                foreach (EdgePanel edgePanel in chartEdgeList)
                {
                    if (edgePanel.Name == "ChartArea")
                    {
                        area = edgePanel;
                    }
                }
                List<Grid> gridList = new List<Grid>(chart.GetVisualDescendents<Grid>());
                Grid grid = gridList[2];
                // The plot area goes back to auto height and ChartControl loses its fixed height,
                // undoing what the first wheel step froze. CurrentHeight is cleared so a later
                // load does not re-apply it.
                area.Height = StandardHeightBar;
                area.Height = Double.NaN;
                ChartControl.Height = Double.NaN;
                CurrentHeight = 0;
                // The next Loaded of this chart raises ZoomToStandardFinished through
                // CallOnLoaded.
                chart.Loaded += ChartLoadedEvent;
            }
        }

        /// <summary>
        /// Let the chart zoomable, so it can be enlarged or shrinked. Moves the Headeroutside of the WindowsPin &amp; out. (This also has to be done in the Bar-Chart because there are two Axis.)
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void ChartElementBar_PreviewMouseWheel(object sender, MouseWheelEventArgs e)
        {
            // Zooms the bar chart vertically in 70-pixel steps. It is called for real wheel
            // events, from ZoomCharts with synthetic args, and with null args from the loaded and
            // visibility handlers to re-apply CurrentHeight.
            Chart chart = sender as Chart;
            int zoomGrade = 70;
            List<EdgePanel> chartEdgeList = new List<EdgePanel>(chart.GetVisualDescendents<EdgePanel>());
            //Get AxisArea
            EdgePanel area = new EdgePanel();
            foreach (EdgePanel edgePanel in chartEdgeList)
            {
                if (edgePanel.Name == "ChartArea")
                {
                    area = edgePanel;
                }
            }
            //Get the Grid that holds the Chart and the Axis
            List<Grid> gridList = new List<Grid>(chart.GetVisualDescendents<Grid>());
            Grid grid = gridList[2];
            // The plot area must leave the grid before it can become the ScrollViewer's content,
            // because an element has only one parent. Once the area already sits in the
            // ScrollViewer, this removal finds nothing.
            grid.Children.Remove(area);
            //Check if the Chart has been changed before
            bool dontZoomAxis = false;
            // A ScrollViewer among the grid's children means the restructuring below has already
            // run, so it is skipped.
            foreach (Object obj in grid.Children)
            {
                if (obj.GetType() == typeof(ScrollViewer))
                {
                    dontZoomAxis = true;
                }
            }
            if (dontZoomAxis == false)
            {
                //Have to change the whole structure of the Chart to get the header into the standard place and only move the presenter vertically
                LinearAxis y = area.GetVisualDescendent<LinearAxis>();
                // Row 0 holds the scrolling plot area and row 1, sized to its content, holds the
                // value axis moved out of it. The axis therefore stays in place while the bars
                // scroll vertically.
                grid.RowDefinitions.Add(new RowDefinition());
                grid.RowDefinitions.Add(new RowDefinition());
                grid.RowDefinitions[1].Height = new GridLength(y.ActualHeight, GridUnitType.Auto);
                area.Children.Remove(y);
                ScrollViewer sv = new ScrollViewer();
                sv.Name = "ScrollViewer";
                sv.HorizontalScrollBarVisibility = ScrollBarVisibility.Disabled;
                sv.VerticalScrollBarVisibility = ScrollBarVisibility.Auto;
                sv.Content = area;
                // Measured before the move. The value axis is then offset by the category axis
                // width so its ticks line up with the bars. Example: a 600-pixel area with an
                // 80-pixel category axis gives a 520-pixel axis with an 80-pixel left margin.
                double oldAxisWidth = area.GetVisualDescendent<CategoryAxis>().ActualWidth;
                //when the Size of the Value Axis (the Header) changes, the Category Axis and the plotting area have to be changed. (After this is done move the Value-Axis)
                area.GetVisualDescendent<CategoryAxis>().SizeChanged += YAxis_SizeChanged;
                y.Width = area.ActualWidth - oldAxisWidth;
                y.Margin = new Thickness(oldAxisWidth, 0, 0, 0);

                //Add the new created Scrollbar, y- axis and the Category Axis
                Grid.SetRow(sv, 0);
                Grid.SetRow(y, 1);
                grid.Children.Add(sv);
                grid.Children.Add(y);
            }
            //Jump back to OriginalHeight
            if (IsStandardHeightBar == false && area.ActualHeight == StandardHeightBar && e != null && e.Delta < 0)
            {
                IsStandardHeightBar = true;
                ChartControl.Height = double.NaN;
                area.Height = double.NaN;
            }
            //set a StandardHeight
            else if (IsStandardHeightBar == true)
            {
                StandardHeightBar = area.ActualHeight;
                ChartControl.Height = ChartControl.ActualHeight;
                IsStandardHeightBar = false;
            }
            //Just filling the chart to fill the rest of the grid
            if (e == null)
            {
                if (area.ActualHeight <= CurrentHeight)
                {
                    area.Height = CurrentHeight;
                    return;
                }
            }
            //zoom 
            else
            {
                //decrease the height of the chart
                if (e.Delta < 0 && area.ActualHeight > StandardHeightBar)
                {
                    area.Height = area.ActualHeight - zoomGrade;
                    CurrentHeight = area.ActualHeight - zoomGrade;
                }
                //zoom in
                if (e.Delta > 0)
                {
                    // Growing has no upper bound; an area of 540 becomes 610.
                    area.Height = area.ActualHeight + zoomGrade;
                    CurrentHeight = area.ActualHeight + zoomGrade;
                }
                // Marks the wheel event handled so it does not also scroll an enclosing element.
                e.Handled = true;
            }
        }

        /// <summary>
        /// Handles the Size-Changed Event from the Value-Axis.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void YAxis_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            // Reads ChartElementBar directly, so it always works on the current bar chart rather
            // than on the sender.
            List<EdgePanel> chartEdgeList = new List<EdgePanel>(ChartElementBar.GetVisualDescendents<EdgePanel>());
            //Grep the AxisArea
            EdgePanel area = new EdgePanel();
            foreach (EdgePanel edgePanel in chartEdgeList)
            {
                if (edgePanel.Name == "ChartArea")
                {
                    area = edgePanel;
                }
            }
            List<Grid> gridList = new List<Grid>(ChartElementBar.GetVisualDescendents<Grid>());
            Grid grid = gridList[2];
            LinearAxis y = grid.GetVisualDescendent<LinearAxis>();
            double oldAxisWidth = area.GetVisualDescendent<CategoryAxis>().ActualWidth;
            //adjust Width of the Axis to be displayed properly
            y.Width = area.ActualWidth - e.NewSize.Width;
            y.Margin = new Thickness(e.NewSize.Width, 0, 0, 0);
            //adjust the Bars of the BarChart (the area of the BarChart from the Value Axis down is missing)
            y.ShowGridLines = false;
            if (y.ShowGridLines == false)
            {
                y.ShowGridLines = true;
            }
            //Get all Bars from series
            List<BarSeries> barList = new List<BarSeries>(area.GetVisualDescendents<BarSeries>());
            //recalculate the Widths of the bars
            foreach (BarSeries bar in barList)
            {
                // Hiding and showing each bar series likewise forces a redraw. Its width is then
                // set to the plotting width to the right of the category axis.
                bar.Visibility = Visibility.Hidden;
                if (bar.Visibility == Visibility.Hidden)
                {
                    bar.Visibility = Visibility.Visible;
                }
                bar.Width = area.ActualWidth - e.NewSize.Width;
            }
        }

        /// <summary>
        /// Closes an open colour picker when a click lands outside it, so the legend can be clicked
        /// again.
        /// </summary>
        public void ChartElementLine_MouseLeftButtonDown(Object sender, MouseButtonEventArgs e)
        {
            //a color picker is open and has to be closed
            ColorPicker a = ChartGrid.GetVisualDescendent<ColorPicker>();
            if (a != null && a.IsMouseOver == false)
            {
                ColorPickerIsOpen = false;
                ChartGrid.Children.Remove(a);
            }
        }

        public void ChartElementLine_MouseDoubleClick(Object sender, MouseButtonEventArgs e)
        {
            // Runs when the chart is zoomed, or when called from code with null args. A double
            // click at standard width does nothing.
            if (IsStandardWidth == false || e == null)
            {
                IsStandardWidth = true;
                Chart chart = sender as Chart;
                List<EdgePanel> chartEdgeList = new List<EdgePanel>(chart.GetVisualDescendents<EdgePanel>());
                EdgePanel area = new EdgePanel();
                foreach (EdgePanel edge in chartEdgeList)
                {
                    if (edge.Name == "ChartArea")
                    {
                        area = edge;
                    }
                }
                // The area returns to auto width. The stored width for this chart kind, chosen by
                // the type of its first series, is cleared so later loads do not re-apply it.
                area.Width = StandardWidth;
                area.Width = Double.NaN;
                if (chart.Series[0].GetType() == typeof(LineSeries))
                {
                    CurrentWidthLine = 0;
                }
                else if (chart.Series[0].GetType() == typeof(ColumnSeries))
                {
                    CurrentWidthColumn = 0;
                }
                else if (chart.Series[0].GetType() == typeof(AreaSeries))
                {
                    CurrentWidthArea = 0;
                }
                // The next Loaded raises ZoomToStandardFinished through CallOnLoaded.
                chart.Loaded += ChartLoadedEvent;
            }
        }

        /// <summary>
        /// Zooms line, column and area charts horizontally. StandardWidth and IsStandardWidth are
        /// shared across the three, while the last width is stored separately for each chart kind.
        /// </summary>
        public void ChartElementLine_MouseWheel(Object sender, MouseWheelEventArgs e)
        {
            //MouseWheelEventArgs.Timestamp == 0 when called per code not per mouse action
            Chart chart = sender as Chart;
            int zoomGrade;
            // A real wheel event changes the width by a fixed 70 pixels. A code-made event
            // (Timestamp zero, as built in ZoomCharts) changes it by its Delta.
            if (e.Timestamp != 0)
            {
                zoomGrade = 70;
            }
            else
            {
                zoomGrade = e.Delta;
            }
            List<EdgePanel> chartEdgeList = new List<EdgePanel>(chart.GetVisualDescendents<EdgePanel>());
            EdgePanel area = new EdgePanel();
            foreach (EdgePanel edgePanel in chartEdgeList)
            {
                if (edgePanel.Name == "ChartArea")
                {
                    area = edgePanel;
                }
            }
            List<Grid> gridList = new List<Grid>(chart.GetVisualDescendents<Grid>());
            Grid grid = gridList[2];
            // As in the bar chart, the area has to leave the grid before the ScrollViewer can host
            // it, and an existing ScrollViewer means the restructuring is skipped.
            grid.Children.Remove(area);
            bool dontZoomAxis = false;
            foreach (Object obj in grid.Children)
            {
                if (obj.GetType() == typeof(ScrollViewer))
                {
                    dontZoomAxis = true;
                }
            }
            if (dontZoomAxis == false)
            {
                area.Margin = new Thickness(0, 0, 0, 20);
                LinearAxis y = area.GetVisualDescendent<LinearAxis>();
                // A new first column, sized to content, holds the value axis. The existing column
                // definitions are re-added after it, shifting the rest one column to the right,
                // which is why the ScrollViewer goes in column 1 and the legend in column 2.
                ColumnDefinition yC = new ColumnDefinition();
                yC.Width = new GridLength(y.ActualWidth, GridUnitType.Auto);
                Collection<ColumnDefinition> columnDefinitions = new Collection<ColumnDefinition>();
                columnDefinitions.Add(yC);
                foreach (var column in grid.ColumnDefinitions)
                {
                    columnDefinitions.Add(column);
                }
                grid.ColumnDefinitions.Clear();
                foreach (var column in columnDefinitions)
                {
                    grid.ColumnDefinitions.Add(column);
                }
                // The value axis leaves the plot area so it stays fixed while the area scrolls
                // horizontally.
                area.Children.Remove(y);
                ScrollViewer sv = new ScrollViewer();
                sv.HorizontalScrollBarVisibility = ScrollBarVisibility.Auto;
                sv.VerticalScrollBarVisibility = ScrollBarVisibility.Disabled;
                sv.Content = area;
                // Layout runs before the category axis height is read, so the measurement reflects
                // the area inside the ScrollViewer.
                chart.UpdateLayout();
                CategoryAxis x = area.GetVisualDescendent<CategoryAxis>();
                // The small grid gives the value axis a top row and a bottom row as high as the
                // category axis, so the value axis ends where the category labels begin. Example:
                // a 400-pixel area with a 60-pixel category axis gets a 340-pixel value axis.
                RowDefinition yR = new RowDefinition();
                yR.Height = new GridLength(x.ActualHeight, GridUnitType.Pixel);
                y.Height = area.ActualHeight - x.ActualHeight;
                y.VerticalAlignment = VerticalAlignment.Top;
                Grid yGrid = new Grid();
                yGrid.RowDefinitions.Add(new RowDefinition());
                yGrid.RowDefinitions.Add(yR);
                Grid.SetRow(y, 0);
                yGrid.Children.Add(y);
                Grid.SetColumn(yGrid, 0);
                Grid.SetColumn(sv, 1);
                Grid.SetColumn(grid.GetVisualDescendent<Legend>(), 2);
                grid.Children.Add(yGrid);
                grid.Children.Add(sv);
            }
            // Uses the same logic as the bar chart's height. Zooming out at the standard width
            // returns to auto layout; the first step stores the width and freezes ChartControl's
            // width.
            if (IsStandardWidth == false && area.ActualWidth == StandardWidth && e != null && e.Delta < 0)
            {
                IsStandardWidth = true;
                ChartControl.Width = double.NaN;
                area.Width = double.NaN;
            }
            else if (IsStandardWidth == true)
            {
                StandardWidth = area.ActualWidth;
                ChartControl.Width = ChartControl.ActualWidth;
                IsStandardWidth = false;
            }
            if (e == null)
            {
                if (chart.Series[0].GetType() == typeof(LineSeries) && area.ActualWidth < this.CurrentWidthLine)
                {
                    area.Width = this.CurrentWidthLine;
                    return;
                }
                else if (chart.Series[0].GetType() == typeof(ColumnSeries) && area.ActualWidth < this.CurrentWidthColumn)
                {
                    area.Width = this.CurrentWidthColumn;
                    return;
                }
                else if (chart.Series[0].GetType() == typeof(AreaSeries) && area.ActualWidth < this.CurrentWidthArea)
                {
                    area.Width = this.CurrentWidthArea;
                    return;
                }
                else
                {
                    return;
                }
            }
            else
            {
                // Narrowing stops once the area is no longer above StandardWidth. The stored width
                // is taken from the already updated Width, so it ends one step further. Example:
                // an 800-pixel area zoomed out by 70 gets Width 730 and a stored 660; zoomed in,
                // it gets 870 and a stored 940.
                if (e.Delta < 0 && area.ActualWidth > StandardWidth)
                {
                    area.Width = area.ActualWidth - zoomGrade;
                    if (chart.Series[0].GetType() == typeof(LineSeries))
                    {
                        CurrentWidthLine = area.Width - zoomGrade;
                    }
                    else if (chart.Series[0].GetType() == typeof(ColumnSeries))
                    {
                        CurrentWidthColumn = area.Width - zoomGrade;
                    }
                    else if (chart.Series[0].GetType() == typeof(AreaSeries))
                    {
                        CurrentWidthArea = area.Width - zoomGrade;
                    }
                }
                if (e.Delta > 0)
                {
                    area.Width = area.ActualWidth + zoomGrade;
                    if (chart.Series[0].GetType() == typeof(LineSeries))
                    {
                        CurrentWidthLine = area.Width + zoomGrade;
                    }
                    else if (chart.Series[0].GetType() == typeof(ColumnSeries))
                    {
                        CurrentWidthColumn = area.Width + zoomGrade;
                    }
                    else if (chart.Series[0].GetType() == typeof(AreaSeries))
                    {
                        CurrentWidthArea = area.Width + zoomGrade;
                    }
                }
                // After each step, the value axis height and the bottom row of its grid follow the
                // category axis again. That grid is found as the second-last child of the outer
                // grid, because the first restructuring added it just before the ScrollViewer.
                CategoryAxis p = area.GetVisualDescendent<CategoryAxis>();
                Grid g = grid.Children[grid.Children.Count - 2] as Grid;
                LinearAxis l = grid.GetVisualDescendent<LinearAxis>();
                l.Height = area.ActualHeight - p.ActualHeight;
                g.RowDefinitions[1].Height = new GridLength(p.ActualHeight, GridUnitType.Pixel);
                // Only real wheel events are marked handled; code-made ones from ZoomCharts are
                // left unhandled.
                if (e.Timestamp != 0)
                {
                    e.Handled = true;
                }
            }
        }

        /// <summary>
        /// Open the ColorPicker where the LegendItem was clicked and does the basic data-handling needed, i.e. Setting the Uiscollections and implementing the changes into the actual data collection. Also Registers the Color-Changed EVent.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ChooseColor(Object sender, MouseButtonEventArgs e)
        {
            // The query is found by comparing its name with the legend entry's content, which is
            // the series title set from QueryName. With duplicate names, the first match is used.
            if (ColorPickerIsOpen == false)
            {
                legendItem = sender as LegendItem;
                ColorPicker colorSelect = new ColorPicker();
                System.Drawing.Color oldColor = QuerysVm.Querys.Find(r => r.Value.QueryName == legendItem.Content.ToString()).Value.ForegroundColor;
                // The picker starts at the query's current colour, with the alpha channel dropped.
                colorSelect.SelectedColor = System.Windows.Media.Color.FromRgb(oldColor.R, oldColor.G, oldColor.B);
                // Placed in ChartGrid at the pointer, shifted left by its own 50-pixel width so
                // its right edge sits at the click.
                Point pointerPosition = e.GetPosition(ChartGrid);
                colorSelect.Margin = new Thickness(pointerPosition.X - 50, pointerPosition.Y, 0, 0);
                colorSelect.Height = 25;
                colorSelect.Width = 50;
                colorSelect.HorizontalAlignment = HorizontalAlignment.Left;
                colorSelect.VerticalAlignment = VerticalAlignment.Top;
                colorSelect.SelectedColorChanged += new RoutedPropertyChangedEventHandler<System.Windows.Media.Color>(Picker_SelectedColorChanged);
                colorSelect.PreviewMouseLeftButtonDown += new MouseButtonEventHandler(Picker_MouseButtonDown);
                ChartGrid.Children.Add(colorSelect);
                ColorPickerIsOpen = true;
            }
        }

        /// <summary>
        /// Removes the picker when it is clicked while its drop-down is already open.
        /// </summary>
        private void Picker_MouseButtonDown(object sender, MouseButtonEventArgs e)
        {
            ColorPicker colorSelect = sender as ColorPicker;
            if (colorSelect.IsOpen)
            {
                ColorPickerIsOpen = false;
                ChartGrid.Children.Remove(colorSelect);
            }
        }

        /// <summary>
        /// Applies the chosen colour to the query and rebuilds its rows, because the Tuple rows are
        /// immutable and carry the colour as their last item. Each row keeps its values and gets
        /// the new colour.
        /// </summary>
        private void Picker_SelectedColorChanged(object sender, RoutedPropertyChangedEventArgs<System.Windows.Media.Color> e)
        {
            ColorPickerIsOpen = false;
            ChartGrid.Children.Remove(sender as ColorPicker);
            System.Drawing.Color NewColor = System.Drawing.Color.FromArgb(e.NewValue.A, e.NewValue.R, e.NewValue.G, e.NewValue.B);
            QuerysVm.Querys.Find(r => r.Value.QueryName == legendItem.Content.ToString()).Value.ForegroundColor = NewColor;
            // The rows are copied first because the query's own collection is cleared before they
            // are added back.
            ObservableCollection<Tuple<string, string, DateTime, DateTime, long, Tuple<System.Drawing.Color>>> newData = new ObservableCollection<Tuple<string, string, DateTime, DateTime, long, Tuple<System.Drawing.Color>>>(QuerysVm.Querys.Find(r => r.Value.QueryName == legendItem.Content.ToString()).Value.Data);
            QuerysVm.Querys.Find(r => r.Value.QueryName == legendItem.Content.ToString()).Value.Data.Clear();
            foreach (Tuple<string, string, DateTime, DateTime, long, Tuple<System.Drawing.Color>> tuple in newData)
            {
                Tuple<string, string, DateTime, DateTime, long, Tuple<System.Drawing.Color>> tupleData = new Tuple<string, string, DateTime, DateTime, long, Tuple<System.Drawing.Color>>(tuple.Item1, tuple.Item2, tuple.Item3, tuple.Item4, tuple.Item5, new Tuple<System.Drawing.Color>(NewColor));
                QuerysVm.Querys.Find(r => r.Value.QueryName == legendItem.Content.ToString()).Value.Data.Add(tupleData);
            }
            // Rebuilds every chart so the new brushes take effect. The Loaded handlers are
            // attached afterwards because the rebuild replaces the chart fields; handlers added
            // earlier would sit on the discarded charts.
            this.ChangeWidthToNaN();
            ChartElementArea.Loaded += ChartElement_Loaded;
            ChartElementColumn.Loaded += ChartElement_Loaded;
            ChartElementLine.Loaded += ChartElement_Loaded;
            ChartElementBar.Loaded += ChartElementBar_Loaded;
        }

        /// <summary>
        /// The ChartElement has only been loaded, so call it again.
        /// Bar-charts have to override the Catch-Block because of the different structure of the Chart
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ChartElementBar_Loaded(object sender, RoutedEventArgs e)
        {
            // Re-applies the stored bar height with null args once the chart loads. If the visual
            // tree is not ready and the call throws, it logs the series type and retries on the
            // next visibility change.
            try
            {
                ChartElementBar_PreviewMouseWheel(sender, null);
            }
            catch (Exception)
            {
                Chart chart = sender as Chart;
                if (chart.Series.Count != 0)
                {
                    string Type = chart.Series[0].GetType().ToString();
                    Console.WriteLine("======Loaded Exception Typ: " + Type.Split('.').Last() + "=======");
                }
                chart.IsVisibleChanged += ChartBar_IsVisibleChanged;
            }
        }

        private void ChartBar_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            try
            {
                // The retry is queued at ApplicationIdle so it runs after layout has finished for
                // the newly visible chart.
                this.Dispatcher.BeginInvoke(new Action(() => { this.ChartElementBar_PreviewMouseWheel(sender, null); }), System.Windows.Threading.DispatcherPriority.ApplicationIdle);
            }
            catch (Exception)
            {
                Chart chart = sender as Chart;
                if (chart.Series.Count != 0)
                {
                    string Type = chart.Series[0].GetType().ToString();
                    Console.WriteLine("======Visible Exception Typ: " + Type.Split('.').Last() + "=======");
                }
            }
        }

        /// <summary>
        /// Creates an Axe for the Y- and X-Axis
        /// Stores all properties needed for the Axis and the Values corresponding to it.
        /// </summary>
        /// <param name="format"> the format of the Axis</param>
        /// <param name="chartType">the kind of Series in the Chart, of whom the Axis belongs</param>
        /// <returns></returns>
        private CategoryAxis CreateAxe(string format, Type chartType)
        {
            // Labels on horizontal category axes are rotated by -90 degrees so they stand upright.
            // The bar chart's vertical axis keeps its labels flat.
            int rotationAngle = -90;
            CategoryAxis categoryAxis = new CategoryAxis();
            if (chartType != typeof(System.Windows.Controls.DataVisualization.Charting.BarSeries))
            {
                categoryAxis.Orientation = AxisOrientation.X;
                categoryAxis.Location = AxisLocation.Bottom;
            }
            else
            {
                categoryAxis.Orientation = AxisOrientation.Y;
                categoryAxis.Location = AxisLocation.Left;
            }
            categoryAxis.AxisLabelStyle = new Style();
            ControlTemplate template = new ControlTemplate();
            template.TargetType = typeof(AxisLabel);
            FrameworkElementFactory textBlockFactory = new FrameworkElementFactory(typeof(TextBlock));
            if (chartType != typeof(System.Windows.Controls.DataVisualization.Charting.BarSeries))
            {
                textBlockFactory.SetValue(TextBlock.LayoutTransformProperty, new RotateTransform(rotationAngle));
            }
            // A binding without a path formats the label's data context with the query period
            // format. An empty format leaves the default text.
            Binding textBinding = new Binding();
            textBinding.StringFormat = format;
            textBlockFactory.SetBinding(TextBlock.TextProperty, textBinding);

            template.VisualTree = textBlockFactory;
            categoryAxis.AxisLabelStyle.Setters.Add(new Setter { Property = Control.TemplateProperty, Value = template });
            return categoryAxis;
        }

        /// <summary>
        /// Turns a query's rows into (end time, count) points. Its times are shifted so its first
        /// row lines up with the first row of NewQueryVm.Data, so the first checked query gets no
        /// shift. Example: if the first query's first row ends at 10:00 and this one's ends at
        /// 12:00, every point here moves back two hours.
        /// </summary>
        private ObservableCollection<Tuple<DateTime, long>> GetChartData(ObservableCollection<Tuple<string, string, DateTime, DateTime, long, Tuple<System.Drawing.Color>>> data)
        {
            ObservableCollection<Tuple<DateTime, long>> observableCollection = new ObservableCollection<Tuple<DateTime, long>>();
            long sum = 0;
            long currentMaxValue = 0;
            long currentMinValue = long.MaxValue;
            DateTime currentTimeMaxValue = new DateTime();
            DateTime currentTimeMinValue = new DateTime();
            TimeSpan diff = (data.Count == 0 || NewQueryVm.Data.Count == 0) ? TimeSpan.Zero : NewQueryVm.Data.First().Item4 - data.First().Item4;
            // Above 10000 rows only a sample is kept, one window per 100 rows. Row 0 gives one
            // point. At each later multiple of 100, the window's maximum and minimum (each with
            // its time) are added, then one point at that row's time. That point holds the window
            // sum divided by 100, or, when shifted, the row's own value. Rows after the last
            // multiple of 100 add nothing, so 20000 rows give 1 + 199 × 3 = 598 points.
            if (data.Count > 10000)
            {
                currentMaxValue = 0;
                currentMinValue = long.MaxValue;
                for (int i = 0; i < data.Count; i++)
                {
                    if (currentMaxValue < data[i].Item5)
                    {
                        currentMaxValue = data[i].Item5;
                        currentTimeMaxValue = data[i].Item4;
                    }
                    if (currentMinValue > data[i].Item5)
                    {
                        currentMinValue = data[i].Item5;
                        currentTimeMinValue = data[i].Item4;
                    }
                    sum += data[i].Item5;
                    if (i % 100 == 0)
                    {
                        if (i != 0)
                        {
                            sum /= 100;
                            observableCollection.Add(new Tuple<DateTime, long>(currentTimeMaxValue, currentMaxValue));
                            observableCollection.Add(new Tuple<DateTime, long>(currentTimeMinValue, currentMinValue));
                            currentMaxValue = 0;
                            currentMinValue = long.MaxValue;
                        }
                        if (diff != TimeSpan.Zero)
                        {
                            DateTime time = data[i].Item4 + diff;
                            observableCollection.Add(new Tuple<DateTime, long>(time, data[i].Item5));
                        }
                        else
                        {
                            observableCollection.Add(new Tuple<DateTime, long>(data[i].Item4, sum));
                        }
                        sum = 0;
                    }
                }
                Console.WriteLine("===========ChartDataCount:" + observableCollection.Count + "==DataCount:" + data.Count);
                return observableCollection;
            }
            // Smaller sets keep one point per row at its end time (Item4), shifted when needed.
            foreach (Tuple<string, string, DateTime, DateTime, long, Tuple<System.Drawing.Color>> tuple in data)
            {
                if (diff != TimeSpan.Zero)
                {
                    DateTime time = tuple.Item4 + diff;
                    observableCollection.Add(new Tuple<DateTime, long>(time, tuple.Item5));
                }
                else
                {
                    observableCollection.Add(new Tuple<DateTime, long>(tuple.Item4, tuple.Item5));
                }

            }
            return observableCollection;
        }

        /// <summary>
        /// Creates the Chart holder element and adds the Chart holder to the ChartControl element
        /// </summary>
        public void BuildChartElements()
        {
            // Only the line chart starts visible, and the titles come from the text resources.
            // ChartGrid stacks all five charts so SelectedChartChanged switches between them by
            // visibility alone; it also hosts the colour picker overlay.
            ChartElementLine.LegendTitle = SolneDor.TextResources.Resource1.CountingTabControlViewModel_Querys;
            ChartElementLine.Title = SolneDor.TextResources.Resource1.CountingTabControlViewModel_Counting;
            ChartElementLine.Visibility = Visibility.Visible;

            ChartElementPie.LegendTitle = SolneDor.TextResources.Resource1.CountingTabControlViewModel_Querys;
            ChartElementPie.Title = SolneDor.TextResources.Resource1.CountingTabControlViewModel_Counting;
            ChartElementPie.Visibility = Visibility.Collapsed;

            ChartElementColumn.LegendTitle = SolneDor.TextResources.Resource1.CountingTabControlViewModel_Querys;
            ChartElementColumn.Title = SolneDor.TextResources.Resource1.CountingTabControlViewModel_Counting;
            ChartElementColumn.Visibility = Visibility.Collapsed;

            ChartElementArea.LegendTitle = SolneDor.TextResources.Resource1.CountingTabControlViewModel_Querys;
            ChartElementArea.Title = SolneDor.TextResources.Resource1.CountingTabControlViewModel_Counting;
            ChartElementArea.Visibility = Visibility.Collapsed;

            ChartElementBar.LegendTitle = SolneDor.TextResources.Resource1.CountingTabControlViewModel_Querys;
            ChartElementBar.Title = SolneDor.TextResources.Resource1.CountingTabControlViewModel_Counting;
            ChartElementBar.Visibility = Visibility.Collapsed;


            ChartGrid.Children.Add(ChartElementLine);
            ChartGrid.Children.Add(ChartElementPie);
            ChartGrid.Children.Add(ChartElementColumn);
            ChartGrid.Children.Add(ChartElementArea);
            ChartGrid.Children.Add(ChartElementBar);

            ChartControl.Content = ChartGrid;
        }

        /// <summary>
        /// Zoom Charts as soon as they are loaded
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ChartElement_Loaded(object sender, RoutedEventArgs e)
        {
            // On success, the visibility retry is detached. On failure, it is detached and then
            // attached again, so at most one subscription stays on the chart.
            try
            {
                ZoomCharts(sender as Chart, e);
                (sender as Chart).IsVisibleChanged -= Chart_IsVisibleChanged;
            }
            catch (Exception)
            {
                Chart chart = sender as Chart;
                if (chart.Series.Count != 0)
                {
                    string Type = chart.Series[0].GetType().ToString();
                    Console.WriteLine("======Loaded Exception Typ: " + Type.Split('.').Last() + "=======");
                }
                chart.IsVisibleChanged -= Chart_IsVisibleChanged;
                chart.IsVisibleChanged += Chart_IsVisibleChanged;
            }
        }

        private void Chart_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            try
            {
                // Queued at ApplicationIdle so zooming measures the chart after it has been laid
                // out as visible.
                this.Dispatcher.BeginInvoke(new Action(() => { this.ZoomCharts(sender as Chart, new RoutedEventArgs()); }), System.Windows.Threading.DispatcherPriority.ApplicationIdle);
            }
            catch (Exception)
            {
                Chart chart = sender as Chart;
                if (chart.Series.Count != 0)
                {
                    string Type = chart.Series[0].GetType().ToString();
                    Console.WriteLine("======Visible Exception Typ: " + Type.Split('.').Last() + "=======");
                }
            }
        }

        /// <summary>
        /// Changes selected Chart
        /// </summary>
        /// <param name="chartStyle"></param>
        public void SelectedChartChanged(ChartStyleViewModel.ChartType chartStyle)
        {
            // All charts are collapsed first so that exactly one is visible afterwards; a value
            // outside the five cases leaves all of them collapsed.
            ChartElementLine.Visibility = Visibility.Collapsed;
            ChartElementPie.Visibility = Visibility.Collapsed;
            ChartElementColumn.Visibility = Visibility.Collapsed;
            ChartElementArea.Visibility = Visibility.Collapsed;
            ChartElementBar.Visibility = Visibility.Collapsed;
            switch (chartStyle)
            {
                case ChartStyleViewModel.ChartType.LINECHART:
                    {
                        ChartElementLine.Visibility = Visibility.Visible;
                        return;
                    }
                case ChartStyleViewModel.ChartType.COLUMNCHART:
                    {
                        ChartElementColumn.Visibility = Visibility.Visible;
                        return;
                    }
                case ChartStyleViewModel.ChartType.PIECHART:
                    {
                        ChartElementPie.Visibility = Visibility.Visible;
                        return;
                    }
                case ChartStyleViewModel.ChartType.AREACHART:
                    {
                        ChartElementArea.Visibility = Visibility.Visible;
                        return;
                    }
                case ChartStyleViewModel.ChartType.BARCHART:
                    {
                        ChartElementBar.Visibility = Visibility.Visible;
                        return;
                    }
            }
        }

        /// <summary>
        /// Converts a Drawing.Color into a Media.Color
        /// </summary>
        /// <param name="color"></param>
        /// <returns></returns>
        private System.Windows.Media.Color ConvertToMediaColor(System.Drawing.Color color)
        {
            // Keeps the alpha channel, unlike the picker's starting colour in ChooseColor.
            return System.Windows.Media.Color.FromArgb(color.A, color.R, color.G, color.B);
        }

        /// <summary>
        /// Removes the Hardcoded-Sizes in the Chart elements
        /// </summary>
        public void ChangeWidthToNaN()
        {
            // Drops the fixed sizes and the ScrollViewer restructuring left by zooming by
            // replacing every chart and rebuilding the series, rather than resetting sizes one by
            // one. Visibilities are carried over so the selected chart kind stays shown. Both view
            // models must be set, because CreateCharts reads them.
            Visibility lineVisible = ChartElementLine.Visibility;
            Visibility areaVisible = ChartElementArea.Visibility;
            Visibility pieVisible = ChartElementPie.Visibility;
            Visibility columnVisible = ChartElementColumn.Visibility;
            Visibility barVisible = ChartElementBar.Visibility;

            ChartElementArea = new Chart();
            ChartElementBar = new Chart();
            ChartElementColumn = new Chart();
            ChartElementLine = new Chart();
            ChartElementPie = new Chart();
            ChartGrid = new Grid();
            ChartControl = new UserControl();

            BuildChartElements();
            CreateCharts();

            ChartElementArea.Visibility = areaVisible;
            ChartElementBar.Visibility = barVisible;
            ChartElementColumn.Visibility = columnVisible;
            ChartElementLine.Visibility = lineVisible;
            ChartElementPie.Visibility = pieVisible;
            IsStandardWidth = true;
        }

        /// <summary>
        /// Stores the current width of the Line-Chart area as standard width
        /// </summary>
        public void SetStandardWidth()
        {
            // Reads only the line chart. If no ChartArea panel is found, the detached placeholder
            // gives a width of zero.
            List<EdgePanel> chartEdgeList = new List<EdgePanel>(ChartElementLine.GetVisualDescendents<EdgePanel>());
            EdgePanel area = new EdgePanel();
            foreach (EdgePanel edgePanel in chartEdgeList)
            {
                if (edgePanel.Name == "ChartArea")
                {
                    area = edgePanel;
                }
            }
            StandardWidth = area.ActualWidth;
        }

        /// <summary>
        /// Zooms the Charts again as soon as they are loaded
        /// </summary>
        public void ResizeIfZoomed()
        {
            // On their next load, the line, column and area charts run ZoomCharts again, and the
            // bar chart re-applies its stored height.
            ChartElementArea.Loaded += ChartElement_Loaded;
            ChartElementColumn.Loaded += ChartElement_Loaded;
            ChartElementLine.Loaded += ChartElement_Loaded;
            ChartElementBar.Loaded += ChartElementBar_Loaded;
        }

        /// <summary>
        /// Resets the stored zoom sizes of all Charts
        /// </summary>
        public void SetCurrentSizeToDefault()
        {
            // Zero counts as no stored size, so later loads re-apply no zoomed size.
            CurrentWidthArea = 0;
            CurrentWidthColumn = 0;
            CurrentWidthLine = 0;
            CurrentHeight = 0;
        }
    }
}
