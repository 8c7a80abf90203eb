using System.Windows.Controls;

namespace SolneDor.Controls
{
    /// <summary>
    /// Interaction logic for CountingPrintPage.xaml
    /// </summary>
    public partial class CountingPrintPage : UserControl
    {
        /// <summary>
        /// Has no logic of its own; everything is laid out in XAML.
        /// </summary>
        public CountingPrintPage()
        {
            InitializeComponent();
        }
    }
}
