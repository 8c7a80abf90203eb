/*
 * A window that can be dragged and shows the export status list of the application's main window
 * view model. Both constructors set that list as DataContext and add the shared style resources
 * before InitializeComponent, so the styles are present when the XAML loads. Both close handlers
 * just close the window.
 */
using System.Windows;
using System.Windows.Input;
using SolneDor.Controls.ViewModels.Export;
using Lanratra.Shared.UI.Extensions;


namespace SolneDor.Controls
{
  /// <summary>
  /// Interaktionslogik für SolneDorExportStatusWindow.xaml
  /// </summary>
  public partial class SolneDorExportStatusWindow : Window
  {
    public SolneDorExportStatusWindow()
    {
      DataContext = ApplicationViewModel.ViewModel.MainWindow.ExportStatusList;
      this.Resources.AddStyleResources();
      InitializeComponent();
    }
    public SolneDorExportStatusWindow(ExportStatusViewModel viewModel)
    {
      DataContext = ApplicationViewModel.ViewModel.MainWindow.ExportStatusList;
      this.Resources.AddStyleResources();
      InitializeComponent();
    }
    private void CloseWindow_Click(object sender, RoutedEventArgs e)
    {
      Close();
    }
    private void Close_button_Click(object sender, RoutedEventArgs e)
    {
      Close();
    }
    /// <summary>
    /// Pressing the left button shows the move cursor and starts DragMove, which returns when the
    /// button is released; ResetCursor restores the arrow on mouse movement once the button is up.
    /// </summary>
    private void Drag(object sender, MouseButtonEventArgs e)
    {
      if (Mouse.LeftButton == MouseButtonState.Pressed)
      {
        this.Cursor = Cursors.SizeAll;
        DragMove();
      }
    }
    private void ResetCursor(object sender, MouseEventArgs e)
    {
      if (Mouse.LeftButton != MouseButtonState.Pressed)
      {
        this.Cursor = Cursors.Arrow;
      }
    }
    void Window_Loaded(object sender, RoutedEventArgs e)
    {
      SolneDor.Controls.ColorUpdater.RegisterUpdate(this);
    }

  }
}
