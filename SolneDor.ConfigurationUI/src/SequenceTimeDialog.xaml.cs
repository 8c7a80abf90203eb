using System.Windows;

namespace SolneDor.ConfigurationUI
{
    /// <summary>
    /// The dialog that edits a sequence time entry, on a SequenceTimeViewModel.
    /// </summary>
    public partial class SequenceTimeDialog : Window
    {
        public SequenceTimeDialog()
        {
            InitializeComponent();
        }
    }
}
