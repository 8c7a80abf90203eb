using System.Windows;

namespace SolneDor.ConfigurationUI
{
    /// <summary>
    /// The dialog in which a configuration page's user checks the triggers or actions to use, on an
    /// ActivityChoiceViewModel.
    /// </summary>
    public partial class ActivityChoiceWindow : Window
    {
        public ActivityChoiceWindow()
        {
            InitializeComponent();
        }

        private void OkButton_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
        }
    }
}
