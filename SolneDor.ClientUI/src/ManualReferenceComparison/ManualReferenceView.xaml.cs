/*
 * Code-behind for a WPF window whose constructor only loads the XAML-defined content, so its
 * behaviour lives in the markup and bindings.
 */
using System.Windows;
using System.Windows.Controls;
using SolneDor.ClientUI.ViewModels.ManualReferenceComparison;
using Size = System.Windows.Size;

namespace SolneDor.ClientUI.ManualReferenceComparison {
    /// <summary>
    /// Interaction logic for ManualReferenceView.xaml
    /// </summary>
    public partial class ManualReferenceView : Window {
        public ManualReferenceView() {
            InitializeComponent();
        }
    }
}
