using System.Windows.Controls;

namespace SolneDor.Controls
{
    /// <summary>
    /// Interaction logic for CITMode.xaml
    /// </summary>
    public partial class CITMode : UserControl
    {
        /// <summary>
        /// Constructor for an empty user control.
        /// </summary>
        public CITMode()
        {
            this.InitializeComponent();
        }
    }
}
