using System.Windows;

namespace SolneDor.ConfigurationUI
{
    /// <summary>
    /// The dialog that sets a patrol pause, on a PatrolNewPauseViewModel.
    /// </summary>
    public partial class PatrolPauseDialog : Window
    {
        public PatrolPauseDialog()
        {
            InitializeComponent();
        }
    }
}
