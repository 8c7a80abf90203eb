/*
 * Code-behind for a network settings view that passes a double-clicked list item to the view model
 * for editing.
 */
using System.Windows.Controls;
using System.Windows.Input;
using SolneDor.Controls.ViewModels;

namespace SolneDor.Controls
{
    public partial class ClientConfigNetworkView : UserControl
    {
        public ClientConfigNetworkView()
        {
            InitializeComponent();
        }

        private void BandWidthListView_MouseDoubleClick(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            // Does nothing unless the sender is a list item holding a
            // ClientConfigBandWidthRestriction and the DataContext is a ClientConfigViewModel; in
            // that case the item goes to EditBandWidthLimitEntry.
            ListViewItem uiElementMouseDown = sender as ListViewItem;
            if(uiElementMouseDown?.Content is ClientConfigBandWidthRestriction)
            {
                ClientConfigBandWidthRestriction item = uiElementMouseDown.Content as ClientConfigBandWidthRestriction;
                var vm = this.DataContext as ClientConfigViewModel;
                vm?.EditBandWidthLimitEntry(item);
            }
        }
    }
}
