/*
 * Code-behind for the report query view; the constructor only runs InitializeComponent, and the
 * class adds no members of its own.
 */
using SolneDor.Base;
using SolneDor.Base.Interfaces;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using SolneDor.DataAccess.Interfaces;

namespace SolneDor.Controls
{
    /// <summary>
    /// Interaction logic for ReportModeQueryView.xaml
    /// </summary>
        public partial class ReportModeQueryView : UserControl
    {
        public ReportModeQueryView()
        {
            InitializeComponent();
        }
    }
}
