/*
 * A user control that holds a tab control for grid layers and exposes it through GetTab. A
 * selected tab scrolls itself into view.
 */
using System.Windows;
using System.Windows.Controls;

namespace SolneDor.Controls
{
    /// <summary>
    /// Interaction logic for GridLayerTabsControl.xaml
    /// </summary>
    public partial class GridLayerTabsControl : UserControl
    {
        public GridLayerTabsControl()
        {
            InitializeComponent();
        }

        private void OnTabSelected(object sender, RoutedEventArgs e)
        {
            // Only TabItem senders are scrolled. Any other sender is ignored.
            if (sender is TabItem tabItem)
            {
                tabItem.BringIntoView();
            }
        }

        public TabControl GetTab()
        {
            return ContentControlPanel;
        }
    }
}
