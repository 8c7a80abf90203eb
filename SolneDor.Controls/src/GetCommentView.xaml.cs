using System.Windows;

namespace SolneDor.Controls
{
    /// <summary>
    /// Asks the user for the comment that entering archive mode requires.
    /// </summary>
    public partial class GetCommentView : Window
    {
        public GetCommentView()
        {
            InitializeComponent();
        }

        private void ButtonOK_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
        }
    }
}
