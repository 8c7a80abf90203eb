using System.Windows;

namespace SolneDor.ConfigurationUI
{
    /// <summary>
    /// The dialog that picks the schemes a calendar import takes, on a CalendarImportViewModel.
    /// </summary>
    public partial class CalendarImportView : Window
    {
        public CalendarImportView()
        {
            InitializeComponent();
        }

        private void OkButton_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
        }
    }
}
