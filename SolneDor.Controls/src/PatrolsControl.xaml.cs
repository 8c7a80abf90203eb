using System.Windows;
using System.Windows.Controls;

namespace SolneDor.Controls
{
    /// <summary>
    /// Interaction logic for PatrolsControl.xaml
    /// </summary>
    public partial class PatrolsControl : UserControl
    {
        /// <summary>
        /// Code-behind only; the play, pause, stop, loop and step buttons are declared in the XAML.
        /// </summary>
        public PatrolsControl()
        {
            InitializeComponent();
        }
    }
}
