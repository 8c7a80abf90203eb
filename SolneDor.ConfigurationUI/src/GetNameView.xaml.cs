using System.Windows;

namespace SolneDor.ConfigurationUI
{
    /// <summary>
    /// The dialog that asks for a name (of a group, list, address, classification ...), on a GetNameViewModel; OK
    /// closes it with true, Cancel with false.
    /// </summary>
    public partial class GetNameView : Window
    {
        public GetNameView()
        {
            InitializeComponent();
        }

        private void OkButton_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
        }
    }
}
