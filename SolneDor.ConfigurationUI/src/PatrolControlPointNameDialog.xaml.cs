using System.Windows;

namespace SolneDor.ConfigurationUI
{
    /// <summary>
    /// The dialog that names a new patrol control point, on a PatrolNewGroupOrControlPointNameViewModel.
    /// </summary>
    public partial class PatrolControlPointNameDialog : Window
    {
        public PatrolControlPointNameDialog()
        {
            InitializeComponent();
        }
    }
}
