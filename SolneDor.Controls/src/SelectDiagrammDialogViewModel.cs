/*
 * Backs the diagram selection dialog. Continue stays false until OkCommand runs; the command then
 * copies the chart style chosen in ChartStyleVm into ChartType, which the caller reads after the
 * dialog closes.
 */
namespace SolneDor.Controls
{
    #region Using Directive

    using SolneDor.Base;
    using System.Windows;
    using System.Windows.Input;
    using System.Windows.Controls;

    #endregion

    /// <summary>
    /// ViewModel Class for CountingSelectDiagraammView
    /// </summary>
    public class SelectDiagrammDialogViewModel : DependencyObject
    {
        #region Attributes

        public ChartStyleViewModel ChartStyleVm
        {
            get;
            private set;
        }

        public bool Continue = false;

        public ChartStyleViewModel.ChartType ChartType;
        #endregion

        #region Commands

        public ICommand OkCommand { get; private set; }
        #endregion

        #region Methods

        public SelectDiagrammDialogViewModel(ChartStyleViewModel vm)
        {
            ChartStyleVm = vm;
            OkCommand = new RelayCommand(param => OkCommandHandler());
        }

        private void OkCommandHandler()
        {
            Continue = true;
            // Read at the moment of the click, so later changes in ChartStyleVm do not alter
            // ChartType.
            ChartType = this.ChartStyleVm.ChartStyle;
        }
        #endregion
    }
}
