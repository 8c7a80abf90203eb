using System.Windows;

namespace SolneDor.ConfigurationUI
{
    /// <summary>
    /// The dialog that sets a sequence pause, on a SequencePauseViewModel.
    /// </summary>
    public partial class SequencePauseDialog : Window
    {
        public SequencePauseDialog()
        {
            InitializeComponent();
        }
    }
}
