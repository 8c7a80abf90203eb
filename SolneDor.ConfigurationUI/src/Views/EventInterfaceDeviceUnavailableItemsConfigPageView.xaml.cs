using System.Linq;
using System.Windows.Controls;
using SolneDor.ConfigurationUI.ViewModels.EventInterface;

namespace SolneDor.ConfigurationUI
{
    /// <summary>
    /// The page ConfigPageFactory shows for its view model (the DataContext).
    /// </summary>
    public partial class EventInterfaceDeviceUnavailableItemsConfigPageView : UserControl
    {
        public EventInterfaceDeviceUnavailableItemsConfigPageView()
        {
            InitializeComponent();
        }

        /// <summary>
        /// A grid's selected rows can't be bound: they go to the view model's SelectedItems, which its delete command
        /// deletes.
        /// </summary>
        private void Items_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            ((EventInterfaceDeviceUnavailableItemsConfigPageViewModel)DataContext).SelectedItems =
                ((DataGrid)sender).SelectedItems.Cast<UnavailableItemViewModel>().ToList();
        }
    }
}
