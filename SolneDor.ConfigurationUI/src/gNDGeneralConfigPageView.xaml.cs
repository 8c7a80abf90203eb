/*
 * Code-behind for a user control that only loads its XAML content.
 */
using System.Windows.Controls;

namespace SolneDor.ConfigurationUI
{
  public partial class GNDGeneralConfigPageView : UserControl
  {
    public GNDGeneralConfigPageView()
    {
      InitializeComponent();
    }
  }
}
