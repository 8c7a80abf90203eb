/*
 * Code-behind for a user control that only loads its XAML.
 */
using System.Windows.Controls;

namespace SolneDor.Controls
{
    public partial class ThumbNailPanelView : UserControl
    {
        public ThumbNailPanelView()
        {
            InitializeComponent();
        }
    }
}
