using System.Windows;

namespace SolneDor.ConfigurationUI
{
    /// <summary>
    /// The dialog that edits a video classification's bandwidth optimization, on an EditVideoClassificationBandwidthOptimizationViewModel.
    /// </summary>
    public partial class EditVideoClassificationBandwidthOptimizationView : Window
    {
        public EditVideoClassificationBandwidthOptimizationView()
        {
            InitializeComponent();
        }

        private void OkButton_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
        }
    }
}
