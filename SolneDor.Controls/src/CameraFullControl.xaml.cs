/*
 * Code-behind for a camera control whose zoom slider goes back to zero when the mouse button is
 * released over it, when the pointer leaves it or when it loses mouse capture. Once the control
 * has loaded, its preset combo box is passed to ColorUpdater and the control registers itself with
 * ColorUpdater.
 */
namespace SolneDor.Controls
{
    using System.Windows.Controls;
    using System.Windows.Input;

    /// <summary>
    /// Interaction logic for CameraFullControl.xaml
    /// </summary>
    public partial class CameraFullControl : UserControl
    {
        public CameraFullControl()
        {
            Resources.AddStyleResources();

            this.InitializeComponent();
        }

        /// <summary>
        /// All three handlers set the slider to zero, so it returns to zero whichever of release,
        /// leave or lost capture fires first.
        /// </summary>
        private void ZoomSlider_LostMouseCapture(object sender, MouseEventArgs e)
        {
            this.ZoomSlider.Value = 0;
        }

        private void ZoomSlider_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            this.ZoomSlider.Value = 0;
        }

        private void ZoomSlider_MouseLeave(object sender, MouseEventArgs e)
        {
            this.ZoomSlider.Value = 0;
        }

        private void UserControl_Loaded(object sender, System.Windows.RoutedEventArgs e)
        {
            ColorUpdater.UpdateControl(this.comboBoxPreSet);
            ColorUpdater.RegisterUpdate(this);
        }

        /// <summary>
        /// This runs on every visibility change, so Focus is also called when the text box becomes
        /// hidden.
        /// </summary>
        private void EditPresetTextBox_OnIsVisibleChanged(object sender, System.Windows.DependencyPropertyChangedEventArgs e)
        {
            // Workaround, because https://stackoverflow.com/a/1103886 doesn't work
            this.EditPresetTextBox.Focus();
        }
    }
}
