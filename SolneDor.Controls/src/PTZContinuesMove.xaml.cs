using System.Windows;
using System.Windows.Controls;

namespace SolneDor.Controls
{
    /// <summary>
    /// Interaction logic for PTZContinuesMove.xaml
    /// </summary>
    public partial class PTZContinuesMove : UserControl
    {
        /// <summary>
        /// The two lines on the canvas are declared in XAML; this constructor only loads that
        /// markup.
        /// </summary>
        public PTZContinuesMove()
        {
            InitializeComponent();
        }
    }
}
