using System.Windows;

namespace SolneDor.Controls
{
    /// <summary>
    /// Asks for the name of an entity (GetNameViewModel); OK closes it with DialogResult true, Cancel with false.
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
