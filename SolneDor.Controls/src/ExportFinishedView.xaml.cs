using System.Windows;

namespace SolneDor.Controls
{
    /// <summary>
    /// Tells where a data export was written, and opens or deletes the file.
    /// </summary>
    public partial class ExportFinishedView : Window
    {
        public ExportFinishedView()
        {
            InitializeComponent();
        }

        private void Close_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }
    }
}
