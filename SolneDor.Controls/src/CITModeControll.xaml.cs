using System.Windows.Controls;

namespace SolneDor.Controls
{
    /// <summary>
    /// Interaction logic for CITModeControll.xaml
    /// </summary>
    public partial class CITModeControll : UserControl
    {
        /// <summary>
        /// Constructor for an empty user control.
        /// </summary>
        public CITModeControll()
        {
            this.InitializeComponent();
        }
    }
}
