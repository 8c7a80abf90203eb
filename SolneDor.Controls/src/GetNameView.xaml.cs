using System.Windows;

namespace SolneDor.Controls
{
    /// <summary>
    /// Dialog asking for a name (or other line of text) through a GetNameViewModel.
    /// </summary>
    public partial class GetNameView : Window
    {
        public GetNameView()
        {
            InitializeComponent();
        }

        private void ButtonOK_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
        }
    }
}
