/*
 * Code-behind for the transcoding engine configuration page; the constructor only loads the
 * control's XAML-defined content.
 */
using System.Windows;
using System.Windows.Controls;

namespace SolneDor.ConfigurationUI
{
  /// <summary>
  /// Interaction logic for TranscodingEngineConfigPageView.xaml
  /// </summary>
  public partial class TranscodingEngineConfigPageView : UserControl
  {
    public TranscodingEngineConfigPageView()
    {
      this.InitializeComponent();
    }
  }
}
