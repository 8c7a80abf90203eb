using System.Windows;

namespace SolneDor.Controls
{
    /// <summary>
    /// The small window that previews the camera under the mouse pointer (on a map, a tree, a
    /// Click2Track region); its data context is a PreviewWindowViewModel.
    /// </summary>
    public partial class PreviewWindow : Window
    {
        public PreviewWindow()
        {
            InitializeComponent();
        }
    }
}
