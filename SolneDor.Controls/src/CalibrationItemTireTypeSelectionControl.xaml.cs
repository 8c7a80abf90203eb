/*
 * Code-behind for the tire type selection item in calibration; the constructor only runs
 * InitializeComponent, and the class has no other members.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using SolneDor.Base;
using SolneDor.TextResources;

namespace SolneDor.Controls
{
    public partial class CalibrationItemTireTypeSelectionControl : UserControl
    {
        public CalibrationItemTireTypeSelectionControl()
        {
            InitializeComponent();
        }
    }
}
