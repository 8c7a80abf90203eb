/*
 * Backs the license information dialog: the constructor relabels InstallationNumber when
 * OemResources.IsOnSSIVersion is set, OK ends it with a true DialogResult, the close button closes
 * it without one, and two mouse handlers let the user drag the window under a move cursor.
 */
using System.Windows;
using System.Windows.Input;
using SolneDor.TextResources;

namespace SolneDor.ClientUI {
    /// <summary>
    /// Interaction logic for LicenseInformationWindow.xaml
    /// </summary>
    public partial class LicenseInformationWindow : Window {
        public LicenseInformationWindow() {
            InitializeComponent();
            // This runs after InitializeComponent, which creates InstallationNumber; before that
            // call the field is still null.
            if (OemResources.IsOnSSIVersion) {
                InstallationNumber.Text = Resource1.SoftwareLicenseCodeWithColon;
            }
        }

        private void ButtonOK_Click(object sender, RoutedEventArgs e) {
            DialogResult = true;
        }

        private void Close_button_Click(object sender, RoutedEventArgs e) {
            Close();
        }

        private void Drag(object sender, MouseButtonEventArgs e) {
            if (Mouse.LeftButton == MouseButtonState.Pressed) {
                Cursor = Cursors.SizeAll;
                DragMove();
            }
        }

        private void ResetCursor(object sender, MouseEventArgs e) {
            if (Mouse.LeftButton != MouseButtonState.Pressed) {
                Cursor = Cursors.Arrow;
            }
        }
    }
}
