/*
 * Code-behind for the report mode control; it only loads the XAML-defined content through
 * InitializeComponent and adds no logic of its own.
 */
using SolneDor.Base;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using System.Windows.Threading;
using System.Windows.Controls.Primitives;


namespace SolneDor.Controls
{
    /// <summary>
    /// Interaction logic for ReportMode.xaml
    /// </summary>
    public partial class ReportMode : UserControl
    {
        public ReportMode()
        {
            InitializeComponent();
        }
    }
}
