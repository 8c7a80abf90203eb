namespace SolneDor.ConfigurationUI
{
    using System.Linq;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Input;

    /// <summary>
    /// This is the user control class to edit the general configuration of a local GridLayer.
    /// This class inherits from UserControl is for presantationlayer and the userinterface usage
    /// </summary>
    public partial class GridLayerGeneralConfigPageView : UserControl
    {  
        /// <summary>
        /// Constructor.
        /// </summary>
        public GridLayerGeneralConfigPageView()
        {
            this.InitializeComponent();
        }

        /// <summary>
        /// Handles Mouse Button Up on Tree events.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnLeftButtonMouseUp(object sender, MouseButtonEventArgs e)
        {
            // DataContext may be another type or null while the page is bound; then the event is
            // ignored.
            GridLayerGeneralConfigPageViewModel viewModel = this.DataContext as GridLayerGeneralConfigPageViewModel;
            if (viewModel != null)
            {
                // Handle MouseUp
                viewModel.TreeViewModel.OnMouseUp(sender, e);
            }
        }

        /// <summary>
        ///  Handles Mouse Button down on Tree events.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnLeftButtonMouseDown(object sender, MouseButtonEventArgs e)
        {
            GridLayerGeneralConfigPageViewModel viewModel = this.DataContext as GridLayerGeneralConfigPageViewModel;
            if (viewModel != null)
            {
                // Handle MouseDown
                // Set variables for Drag&Drop
                viewModel.TreeViewModel.OnMouseDown(sender, e);
            }
        }

        /// <summary>
        /// Do not allow extended tree views to be collapsed.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnPreviewMouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            // Marking every double click handled keeps the ExtendedTreeView items from collapsing
            // or expanding on double click.
            e.Handled = true;
        }
    }
}
