/*
 * Code-behind for a context-menu control that runs a menu item's command when that item is pressed
 * with the left mouse button.
 */
using System.Windows.Input;
using System.Windows.Controls;
using SolneDor.Controls.ViewModels.Map;

namespace SolneDor.Controls
{
    /// <summary>
    /// Interaction logic for MapContextMenu.xaml
    /// </summary>
    public partial class MapContextMenu : UserControl
    {
        public MapContextMenu()
        {
            this.InitializeComponent();
        }

        /// <summary>
        /// Runs in the preview phase and passes the control itself as the command parameter; items
        /// without a menu item view model or command are ignored.
        /// </summary>
        private void ListViewItem_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            ListBoxItem element = sender as ListBoxItem;
            if (element != null && element.DataContext is MapContextMenuItemViewModel)
            {
                MapContextMenuItemViewModel model = element.DataContext as MapContextMenuItemViewModel;
                if (model != null && model.Command != null)
                {
                    model.Command.Execute(this);
                }
            }
        }
    }
}
