using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace SolneDor.ConfigurationUI {
  /// <summary>
  ///  Interaction logic for GroupUserRightsConfigPageView.xaml
  /// </summary>
  public partial class GroupUserRightsConfigPageView : UserControl {
    #region  Constructors

    /// <summary>
    ///   Initializes a new instance of the GroupUserRightsConfigPageView class.
    /// </summary>
    public GroupUserRightsConfigPageView () {
      InitializeComponent ();
    }

    #endregion

    #region  Event Callbacks

    /// <summary>
    ///   Method handling the mouse up event.
    /// </summary>
    /// <param name="sender"> Sender of the event. </param>
    /// <param name="e"> Further mouse event information. </param>
    private void OnLeftButtonMouseUp (object sender, MouseButtonEventArgs e) {
      // If DataContext is null or another type, the click is not forwarded and the tree only gets
      // its own handling.
      if (this.DataContext is GroupUserRightsConfigPageViewModel) {
        (((GroupUserRightsConfigPageViewModel)this.DataContext).Tree).OnMouseUp (sender, e);
      }
    }
    /// <summary>
    ///   Method handling the mouse down event.
    /// </summary>
    /// <param name="sender"> Sender of the event. </param>
    /// <param name="e"> Further mouse event information. </param>
    private void OnLeftButtonMouseDown (object sender, MouseButtonEventArgs e) {
      // Wired to the tunnelling PreviewMouseLeftButtonDown, so the tree model sees the press
      // before the tree's own handlers do.
      if (this.DataContext is GroupUserRightsConfigPageViewModel) {
        (((GroupUserRightsConfigPageViewModel)this.DataContext).Tree).OnMouseDown (sender, e);
      }
    }
    /// <summary>
    /// Marking the preview event handled stops double clicks from reaching the tree, so it only
    /// ever acts on single clicks.
    /// </summary>
    private void OnPreviewMouseDoubleClick (object sender, MouseButtonEventArgs e) {
      e.Handled = true;
    }
    #endregion
  }
}
