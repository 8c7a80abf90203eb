using System.Windows.Controls;

namespace SolneDor.Controls
{

  /// <summary>
  /// Interaction logic for WebPageControlsPanel.xaml
  /// </summary>
  public partial class WebPageControlsPanel : UserControl
  {
    public WebPageControlsPanel()
    {
      InitializeComponent();
    }
  }
}
