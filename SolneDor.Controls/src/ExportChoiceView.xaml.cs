/*
 * A window that shows export choices. The constructor loads the shared styles, the close button
 * closes the window, and the color scheme is applied once it has loaded.
 */
using System.Windows;

namespace SolneDor.Controls
{
    /// <summary>
    /// Interaction logic for ExportChoiceView.xaml
    /// </summary>
    public partial class ExportChoiceView : DefaultWindowBase
    {
        public ExportChoiceView()
        {
            // The style resources are added before InitializeComponent so that the XAML can
            // resolve them while the markup loads.
            Resources.AddStyleResources();
            InitializeComponent();
        }

        private void CloseButton_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // Colors are applied on Loaded, when the named text elements exist.
            ColorUpdater.Update(this);
            ColorUpdater.UpdateTextBlock(CameraLabel);
            ColorUpdater.UpdateTextBlock(CameraInput);
            ColorUpdater.UpdateTextBlock(TypeLabel);
        }
    }
}
