using System.Windows;

namespace SolneDor.Controls.ArchiveMode
{
    /// <summary>
    /// Dialog in which a date and time is entered (a TimeViewModel), for a jump in the archive.
    /// </summary>
    public partial class TimeView : Window
    {
        public TimeView()
        {
            InitializeComponent();
        }

        private void ButtonOK_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
        }
    }
}
