/*
 * Code-behind for a WPF user control; its constructor does nothing beyond InitializeComponent,
 * which builds the content declared in XAML.
 */
using System.Windows.Controls;

namespace SolneDor.ConfigurationUI
{
    /// <summary>
    /// Interaction logic for LprLaneConfigPageListView.xaml
    /// </summary>
    public partial class LprLaneConfigPageListView : UserControl
    {
        public LprLaneConfigPageListView()
        {
            InitializeComponent();
        }
    }
}
