using System.Windows;

namespace SolneDor.VcaApi.VcaApiSigningTool
{
  /// <summary>
  /// Interaction logic for App.xaml
  /// </summary>
  public partial class App : Application
  {
    /// <summary>
    /// Constructor.
    /// </summary>
    public App()
    {
    }
  }
}
