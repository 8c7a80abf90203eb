using System.Windows;

namespace SolneDor.ConfigurationUI
{
    /// <summary>
    /// The window that shows while the new-hardware wizard is prepared.
    /// </summary>
    public partial class NewHardwareWizardWaitView : Window
    {
        public NewHardwareWizardWaitView()
        {
            InitializeComponent();
        }
    }
}
