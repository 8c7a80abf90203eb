/*
 * Code-behind for a WPF user control whose constructor only builds its XAML-declared content
 * through InitializeComponent.
 */
using System.Windows.Controls;

namespace SolneDor.ConfigurationUI
{
    /// <summary>
    /// Interaction logic for LprGroupConfigPageView.xaml
    /// </summary>
    public partial class LprGroupConfigPageView : UserControl
    {
        public LprGroupConfigPageView()
        {
            InitializeComponent();
        }
    }
}
