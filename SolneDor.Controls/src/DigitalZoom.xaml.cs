using System.Windows.Controls;

namespace SolneDor.Controls
{
    /// <summary>
    /// Interaction logic for DigitalZoom.xaml
    /// </summary>
    public partial class DigitalZoom : UserControl
    {
        public DigitalZoom()
        {
            // Only loads the XAML; this control has no code-behind logic.
            InitializeComponent();
        }
    }
}
