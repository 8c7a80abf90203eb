/*
 * Merges the shared style resources into this control's Resources before InitializeComponent, so
 * they are present while its XAML loads.
 */
using System.Windows;
using System.Windows.Controls;

namespace SolneDor.Controls.ISearch
{
  /// <summary>
  /// Interaction logic for ArchivePanel.xaml
  /// </summary>
  public partial class ArchivePanel
  {
    public ArchivePanel()
    {
      ResourceDictionaryExtensions.AddStyleResources(Resources);
      InitializeComponent();
    }
  }
}
