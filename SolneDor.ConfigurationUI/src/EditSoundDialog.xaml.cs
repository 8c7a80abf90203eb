/*
 * Code-behind for a sound editing window. The close button stops playback through EnvironmentUtils
 * before closing with a true dialog result. The mouse handlers let the user drag the window by the
 * left button and show a move cursor while doing so.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using SolneDor.Base;

namespace SolneDor.ConfigurationUI
{
    public partial class EditSoundDialog : Window
    {
        public EditSoundDialog()
        {
            InitializeComponent();
        }

        private void Close_button_Click(object sender, RoutedEventArgs e)
        {
            // Both kinds of playback are stopped first, so no sound keeps running after the window
            // is gone.
            EnvironmentUtils.StopPlay();
            EnvironmentUtils.StopNoWav();
            DialogResult = true;
            this.Close();
        }

        private void Drag(object sender, MouseButtonEventArgs e)
        {
            if (Mouse.LeftButton == MouseButtonState.Pressed)
            {
                Cursor = Cursors.SizeAll;
                DragMove();
            }
        }
        private void ResetCursor(object sender, MouseEventArgs e)
        {
            // The arrow only comes back once the button is released, so the move cursor stays
            // during a drag.
            if (Mouse.LeftButton != MouseButtonState.Pressed)
            {
                Cursor = Cursors.Arrow;
            }
        }
    }
}
