using System.Windows.Controls;

namespace SolneDor.Controls
{
    /// <summary>
    /// The shape drawing control as an overlay on a camera tile's on-screen display; its DataContext is the
    /// drawing view model of the shapes.
    /// </summary>
    public partial class ShapeDrawingOverlay : UserControl
    {
        public ShapeDrawingOverlay()
        {
            InitializeComponent();
        }
    }
}
