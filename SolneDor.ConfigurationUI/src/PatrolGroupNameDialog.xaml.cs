using System.Windows;

namespace SolneDor.ConfigurationUI
{
    /// <summary>
    /// The dialog that names a new patrol group, on a PatrolNewGroupOrControlPointNameViewModel.
    /// </summary>
    public partial class PatrolGroupNameDialog : Window
    {
        public PatrolGroupNameDialog()
        {
            InitializeComponent();
        }
    }
}
