/*
 * Code-behind for a dialog that asks for a name. OK and Cancel report the choice through
 * DialogResult, the close button closes the window, and holding the left button drags the window
 * with a SizeAll cursor.
 */
using System.Windows;
using System.Windows.Input;

namespace SolneDor.Controls {
  /// <summary>
  /// Interaktionslogik für ComplexNameDialog.xaml
  /// </summary>
  public partial class ComplexNameDialog : Window {
    public ComplexNameDialog() {
      InitializeComponent();
      // Puts keyboard focus in the name box so the user can start typing at once.
      this.TextBoxName.Focus();

    }
    private void ButtonOK_Click(object sender, RoutedEventArgs e) {
      // Setting DialogResult closes a window opened with ShowDialog, which then returns true.
      DialogResult = true;
    }

    private void ButtonCancel_Click(object sender, RoutedEventArgs e) {
      DialogResult = false;
    }

    private void Close_button_Click(object sender, RoutedEventArgs e) {
      Close();
    }
    private void Drag(object sender, MouseButtonEventArgs e) {
      // DragMove throws unless the left button is down, so this check guards the call.
      if (Mouse.LeftButton == MouseButtonState.Pressed) {
        this.Cursor = Cursors.SizeAll;
        DragMove();
      }
    }
    private void ResetCursor(object sender, MouseEventArgs e) {
      if (Mouse.LeftButton != MouseButtonState.Pressed) {
        this.Cursor = Cursors.Arrow;
      }
    }
  }
}
