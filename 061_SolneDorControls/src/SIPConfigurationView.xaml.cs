using System.Windows.Controls;

namespace SolneDor.Controls
{
    /// <summary>
    /// Interaction logic for SIPConfigurationView.xaml
    /// </summary>
    public partial class SIPConfigurationView : UserControl
    {
        /// <summary>
        /// Code-behind only; all logic is in SIPConfigurationViewModel.
        /// </summary>
        public SIPConfigurationView()
        {
            InitializeComponent();
        }

    }
}
