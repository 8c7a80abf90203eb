using System.Windows.Controls;

namespace SolneDor.ConfigurationUI
{
    /// <summary>
    /// Interaction logic for LprModuleConfigePageView.xaml
    /// </summary>
    public partial class LprModuleConfigePageView : UserControl
    {
        public LprModuleConfigePageView()
        {
            // InitializeComponent must run first; named controls stay null until the XAML loads.
            this.InitializeComponent();
        }
    }
}
