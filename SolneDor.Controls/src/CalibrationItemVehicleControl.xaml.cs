/*
 * Code-behind for the vehicle calibration item control; its only member is the constructor, which
 * runs InitializeComponent to build the XAML content.
 */
using System.Windows;
using System.Windows.Media.Animation;
using System.Windows.Controls;
using SolneDor.Base;
using SolneDor.TextResources;

namespace SolneDor.Controls
{
    public partial class CalibrationItemVehicleControl : UserControl
    {
        #region Constructor

        public CalibrationItemVehicleControl()
        {
            InitializeComponent();
        }
        #endregion
    }
}
