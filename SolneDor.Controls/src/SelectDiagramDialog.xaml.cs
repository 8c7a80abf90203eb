/*
 * Code-behind for a diagram selection window. Holding the left button drags it, and its close
 * button closes it. The cursor shows SizeAll while dragging and returns to Arrow once the button
 * is up.
 */
using System.Windows;
using System.Windows.Input;

namespace SolneDor.Controls {
  /// <summary>
  /// Interaktionslogik für SelectDiagramDialog.xaml
  /// </summary>
  public partial class SelectDiagramDialog : Window {
    public SelectDiagramDialog() {
      InitializeComponent();
    }
    private void ResetCursor(object sender, MouseEventArgs e) {
      if (Mouse.LeftButton != MouseButtonState.Pressed) {
        this.Cursor = Cursors.Arrow;
      }
    }
    private void Drag(object sender, MouseButtonEventArgs e) {
      if (Mouse.LeftButton == MouseButtonState.Pressed) {
        this.Cursor = Cursors.SizeAll;
        // DragMove runs until the left button is released.
        DragMove();
      }
    }

    private void Close_button_Click(object sender, RoutedEventArgs e) {
      Close();
    }
  }
}
