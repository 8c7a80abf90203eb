using System.Windows.Controls;

namespace SolneDor.Controls.Map
{
    /// <summary>
    /// Interaction logic for FieldOfViewView.xaml
    /// </summary>
    public partial class FieldOfView : UserControl
    {
        /// <summary>
        /// Holds no logic; everything is in the XAML.
        /// </summary>
        public FieldOfView()
        {
            InitializeComponent();
        }
    }
}
