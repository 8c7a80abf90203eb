/*
 * Code-behind for the video wall screen module configuration page; the constructor only loads the
 * control's XAML-defined content.
 */
using System.Windows;
using System.Windows.Controls;

namespace SolneDor.ConfigurationUI
{
  /// <summary>
  /// Interaction logic for VideowallScreenModuleConfigPageView.xaml
  /// </summary>
  public partial class VideowallScreenModuleConfigPageView : UserControl
  {
    public VideowallScreenModuleConfigPageView()
    {
      this.InitializeComponent();
    }
  }
}
