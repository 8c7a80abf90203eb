/*
 * Code-behind for a WPF user control that only loads its XAML layout on construction and adds no
 * behavior.
 */
using System.Windows;
using System.Windows.Controls;

namespace SolneDor.ConfigurationUI
{
  /// <summary>
  /// Interaction logic for UserGeneralConfigPageView.xaml
  /// </summary>
  public partial class UserGeneralConfigPageView : UserControl
  {
    public UserGeneralConfigPageView()
    {
      // InitializeComponent builds the element tree from the XAML, so named elements stay null
      // until it runs.
      InitializeComponent();
    }

  }
}
