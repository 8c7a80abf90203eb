/*
 * Code-behind for the person calibration item control; the constructor only loads its XAML.
 */
using System.Windows;
using System.Windows.Controls;

namespace SolneDor.Controls
{
    public partial class CalibrationItemPersonControl : UserControl
    {
        public CalibrationItemPersonControl()
        {
            InitializeComponent();
        }
    }
}
