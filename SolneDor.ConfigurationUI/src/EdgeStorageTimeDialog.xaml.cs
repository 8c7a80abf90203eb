using System.Windows;

namespace SolneDor.ConfigurationUI
{
    /// <summary>
    /// The dialog that edits an edge storage sync time, on an EdgeStorageTimeViewModel.
    /// </summary>
    public partial class EdgeStorageTimeDialog : Window
    {
        public EdgeStorageTimeDialog()
        {
            InitializeComponent();
        }
    }
}
