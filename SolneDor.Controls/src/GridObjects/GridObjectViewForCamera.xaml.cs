/*
 * Code-behind for a camera grid tile: the constructor decides from product and configuration
 * whether to show a controls panel, and mouse or touch input marks the bound
 * CameraGridObjectViewModel as selected and reveals GridBorderControls. On unload every disposable
 * child of ControlsPanelGrid is disposed.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using SolneDor.Base;
using SolneDor.Base.Configuration;

namespace SolneDor.Controls.GridObjects
{
  /// <summary>
  /// Interaction logic for GridObjectViewForCamera.xaml
  /// </summary>
  public partial class GridObjectViewForCamera
  {
    private static readonly ILogger Log = LoggerFactory.GetLogger(System.Reflection.MethodBase.GetCurrentMethod()?.DeclaringType);

    public GridObjectViewForCamera()
    {
      InitializeComponent();

      // The smart client hides both the bottom border and the border controls and gets no panel.
      if (ProductInfo.CurrentProduct == Product.SolneDorSmartClient)
      {
        BorderDown.Visibility = Visibility.Collapsed;
        GridBorderControls.Visibility = Visibility.Collapsed;
        return;
      }
      // Either hide flag collapses only the bottom border; GridBorderControls keeps its state and
      // no panel is created.
      if (ConfigurationManager.Conf.GridElementHideButtonPanel || ConfigurationManager.Conf.CameraGridElementHideButtonPanel)
      {
        BorderDown.Visibility = Visibility.Collapsed;
        return;
      }

      CreateControlsPanels();
    }

    /// <summary>
    /// Fills the ControlsPanelGrid with the configured <see cref="CameraControlsPanel"/>.
    /// </summary>
    internal void CreateControlsPanels()
    {
      try
      {
        var panel = new CameraControlsPanel();
        // A press inside the panel goes through OnMouseDown, so it selects this tile just like a
        // press on the tile itself.
        panel.PreviewMouseLeftButtonDown += OnMouseDown;

        ControlsPanelGrid.Children.Add(panel);
      }
      catch (Exception e)
      {
        Log.Info(nameof(CreateControlsPanels), @"Exception: " + e);
      }
    }

    /// <summary>
    /// Takes focus before running SelectObjectCommand with this view as parameter; the command runs
    /// only if DataContext is a CameraGridObjectViewModel with a non-null command.
    /// </summary>
    protected void OnMouseUp(object sender, MouseButtonEventArgs e)
    {
      //Use Focus instead of LostFocus(Camera on grid), because LostFocus is called only for controls which allow
      //the focus!
      Focus();

      if (DataContext is CameraGridObjectViewModel viewModel && viewModel.SelectObjectCommand != null)
        viewModel.SelectObjectCommand.Execute(this);
    }

    private void OnMouseDown(object sender, MouseButtonEventArgs e)
    {
      if (DataContext is CameraGridObjectViewModel gridObjectViewModel)
      {
        GridBorderControls.Visibility = Visibility.Visible;
        gridObjectViewModel.IsSelected = true;
      }
    }

    private void OnMouseDoubleClick(object sender, MouseButtonEventArgs e)
    {
      // Accepts any GridObjectViewModel, not just the camera one, and does nothing otherwise.
      if (!(DataContext is GridObjectViewModel viewModelWin))
        return;

      viewModelWin.OnMouseDoubleClick();
    }

    private void TheGridObjectView_TouchDown(object sender, TouchEventArgs e)
    {
      if (DataContext is CameraGridObjectViewModel gridObjectViewModel)
      {
        GridBorderControls.Visibility = Visibility.Visible;
        gridObjectViewModel.IsSelected = true;
      }
    }

    private void OnLoaded(object sender, RoutedEventArgs e)
    {
      ColorUpdater.Update(this);
    }

    private void OnUnloaded(object sender, EventArgs e)
    {
      // Disposes only the children that implement IDisposable; they are left in the Children
      // collection.
      foreach (var child in ControlsPanelGrid.Children)
      {
        if (child is IDisposable disposable)
          disposable.Dispose();
      }
    }
  }
}
