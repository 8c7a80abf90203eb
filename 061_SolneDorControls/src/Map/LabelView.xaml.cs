using System.Windows.Controls;

namespace SolneDor.Controls.Map
{
    public partial class LabelView : UserControl
    {
        public LabelView()
        {
            // Loads the XAML markup; the view defines no content of its own.
            InitializeComponent();
        }
    }
}
