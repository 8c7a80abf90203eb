/*
 * Code-behind for a camera grid object view; it only builds the XAML-defined content.
 */
using System.Windows.Controls;
using SolneDor.Base;

namespace SolneDor.Controls.GridObjects
{
    /// <summary>
    /// Interaction logic for SimpleCameraGridObjectView.xaml
    /// </summary>
    public partial class SimpleCameraGridObjectView : UserControl
    {
        public SimpleCameraGridObjectView()
        {
            InitializeComponent();
        }
    }
}
