/*
 * Holds a selected chart type as a dependency property and turns every change of it into a
 * SelectionChanged event carrying the new type. Setting ChartStyle goes through WPF, which invokes
 * the static callback, which forwards to the instance raiser.
 */
namespace SolneDor.Controls
{
    using System.Windows;

    /// <summary>View Model to manage chart styles.</summary>
    public class ChartStyleViewModel : DependencyObject
    {
        /// <summary>
        /// Starts at LINECHART; WPF calls the callback only when the value actually differs, so
        /// re-setting the same type raises nothing.
        /// </summary>
        public static readonly DependencyProperty ChartStyleProperty = DependencyProperty.Register("ChartStyle", typeof(ChartType), typeof(ChartStyleViewModel), new UIPropertyMetadata(ChartType.LINECHART, OnPropertyChangedChart));

        public enum ChartType
        {
            PIECHART,
            COLUMNCHART,
            LINECHART,
            AREACHART,
            BARCHART
        }

        // Event
        public event SelectedEventChangedHandler SelectionChanged;

        public delegate void SelectedEventChangedHandler(ChartType chartType);

        // Properties
        #region Properties
        public ChartType ChartStyle
        {
            get
            {
                return (ChartType)this.GetValue(ChartStyleProperty);
            }
            set
            {
                this.SetValue(ChartStyleProperty, value);
            }
        }
        #endregion

        // On Value Changed
        // Trigger Event and recalculate data
        private static void OnPropertyChangedChart(DependencyObject source, DependencyPropertyChangedEventArgs e)
        {
            // The cast guards against the callback running for an object of another type.
            ChartStyleViewModel viewModel = source as ChartStyleViewModel;
            if (viewModel != null)
            {
                viewModel.RaiseChartTypeChanged();
            }
        }

        private void RaiseChartTypeChanged()
        {
            // Without subscribers the change is silently dropped.
            if (SelectionChanged != null)
            {
                this.SelectionChanged(this.ChartStyle);
            }
        }
    }
}
