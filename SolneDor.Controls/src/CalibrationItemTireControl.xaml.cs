/*
 * Code-behind for the tire calibration item control; it only runs InitializeComponent and adds no
 * logic of its own.
 */
using System.Windows;
using System.Windows.Media.Animation;
using System.Windows.Controls;
using SolneDor.Base;
using SolneDor.TextResources;

namespace SolneDor.Controls
{
    public partial class CalibrationItemTireControl : UserControl
    {
        public CalibrationItemTireControl()
        {
            InitializeComponent();
        }
    }
}
