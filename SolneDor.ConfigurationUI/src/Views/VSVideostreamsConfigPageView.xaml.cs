using System.Windows;
using System.Windows.Controls;

namespace SolneDor.ConfigurationUI
{
    /// <summary>
    /// The page ConfigPageFactory shows for its view model (the DataContext); its buttons add, delete and open the
    /// camera's video streams through the view model.
    /// </summary>
    public partial class VSVideostreamsConfigPageView : UserControl
    {
        public VSVideostreamsConfigPageView()
        {
            InitializeComponent();
        }

        private VSVideostreamsConfigPageViewModel ViewModel => DataContext as VSVideostreamsConfigPageViewModel;

        private void AddStream_Click(object sender, RoutedEventArgs e)
        {
            ViewModel?.AddVideoProfile();
        }

        private void DeleteStream_Click(object sender, RoutedEventArgs e)
        {
            ViewModel?.DeleteVideoProfile();
        }

        private void EditStream_Click(object sender, RoutedEventArgs e)
        {
            ViewModel?.EditVideoProfile();
        }
    }
}
