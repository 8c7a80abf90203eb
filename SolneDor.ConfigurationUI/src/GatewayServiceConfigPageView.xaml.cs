/*
 * Code-behind for the gateway service configuration page; the constructor only loads the control's
 * XAML-defined content.
 */
using System.Windows;
using System.Windows.Controls;

namespace SolneDor.ConfigurationUI
{
  /// <summary>
  /// Interaction logic for GatewayServiceConfigPageView.xaml
  /// </summary>
  public partial class GatewayServiceConfigPageView : UserControl
  {
    public GatewayServiceConfigPageView()
    {
      this.InitializeComponent();
    }
  }
}
