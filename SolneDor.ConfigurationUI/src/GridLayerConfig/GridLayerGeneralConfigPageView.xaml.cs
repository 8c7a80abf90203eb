using System.Windows.Controls;
using System.Windows.Input;
using SolneDor.ConfigurationUI.ViewModels.GridLayerConfig;

// ReSharper disable once CheckNamespace
namespace SolneDor.ConfigurationUI.GridLayerConfig
{
    public partial class GridLayerGeneralConfigPageView : UserControl
    {
        public GridLayerGeneralConfigPageView()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Mouse up event handler
        /// </summary>
        private void OnLeftButtonMouseUp(object sender, MouseButtonEventArgs e)
        {
            // Tree mouse handling only runs with a GridLayerGeneralConfigPageViewModel as
            // DataContext.
            if (DataContext is GridLayerGeneralConfigPageViewModel)
            {
                ((GridLayerGeneralConfigPageViewModel) DataContext).TreeViewModel.OnMouseUp(sender, e);
            }
        }

        /// <summary>
        /// Mouse down event handler
        /// </summary>
        private void OnLeftButtonMouseDown(object sender, MouseButtonEventArgs e)
        {
            if (DataContext is GridLayerGeneralConfigPageViewModel)
            {
                ((GridLayerGeneralConfigPageViewModel) DataContext).TreeViewModel.OnMouseDown(sender, e);
            }
        }

        /// <summary>
        ///     prevents that double-clicking a tree that has children collapses it
        /// </summary>
        private void OnPreviewMouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            // The double click is handled here so it never collapses tree nodes.
            e.Handled = true;
        }
    }
}
