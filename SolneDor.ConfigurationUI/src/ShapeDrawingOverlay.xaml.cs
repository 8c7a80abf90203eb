/*
 * User control code-behind that only loads its XAML layout and adds no behaviour of its own.
 */
using System.Windows.Controls;

namespace SolneDor.ConfigurationUI
{
    /// <summary>
    /// Interaktionslogik für ShapeDrawingOverlay.xaml
    /// </summary>
    public partial class ShapeDrawingOverlay : UserControl
    {
        public ShapeDrawingOverlay()
        {
            InitializeComponent();
        }
    }
}
