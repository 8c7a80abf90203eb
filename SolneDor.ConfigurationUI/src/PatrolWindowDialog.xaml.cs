using System.Windows;

namespace SolneDor.ConfigurationUI
{
    /// <summary>
    /// The dialog that picks the window a patrol step shows in, on a PatrolWindowViewModel.
    /// </summary>
    public partial class PatrolWindowDialog : Window
    {
        public PatrolWindowDialog()
        {
            InitializeComponent();
        }
    }
}
