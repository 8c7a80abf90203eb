namespace SolneDor.Controls
{
    /// <summary>
    /// The data export of the counting window: whether the chart changed since the queries were exported.
    /// </summary>
    public class ExportDataViewModel
    {
        private QuerysViewModel _querysViewModel;
        private CountingTabControlViewModel _countingTabControlViewModel;
        private NewQueryViewModel _newQueryViewModel;
        private ChartStyleViewModel _chartStyleViewModel;

        public bool ChartModified { get; set; }

        public void SetViewModels(QuerysViewModel querysViewModel, CountingTabControlViewModel countingTabControlViewModel,
            NewQueryViewModel newQueryViewModel, ChartStyleViewModel chartStyleViewModel)
        {
            _querysViewModel = querysViewModel;
            _countingTabControlViewModel = countingTabControlViewModel;
            _newQueryViewModel = newQueryViewModel;
            _chartStyleViewModel = chartStyleViewModel;
        }
    }
}
