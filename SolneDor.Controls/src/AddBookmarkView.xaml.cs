using System.Windows;

namespace SolneDor.Controls
{
    /// <summary>
    /// Adds or edits a bookmark (its BookmarkViewModel): the camera, name, time and comment; OK accepts it.
    /// </summary>
    public partial class AddBookmarkView : Window
    {
        public AddBookmarkView()
        {
            InitializeComponent();
        }

        private void Ok_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
        }
    }
}
