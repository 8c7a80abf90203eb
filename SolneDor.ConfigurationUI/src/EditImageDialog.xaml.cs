using System.Windows;

namespace SolneDor.ConfigurationUI
{
    /// <summary>
    /// The dialog that names a custom icon and picks its image, on an EditImageDialogViewModel.
    /// </summary>
    public partial class EditImageDialog : Window
    {
        public EditImageDialog()
        {
            InitializeComponent();
        }

        private void OkButton_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
        }
    }
}
