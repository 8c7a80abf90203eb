/*
 * Code-behind for a report query user control; its constructor only loads the layout defined in
 * its XAML.
 */
using System.Windows.Controls;

namespace SolneDor.Controls.ReportMode
{
    /// <summary>
    /// Interaction logic for ReportModeQueryView.xaml
    /// </summary>
    public partial class ReportModeQueryView : UserControl
    {
        public ReportModeQueryView()
        {
            this.InitializeComponent();
        }
    }

   
}
