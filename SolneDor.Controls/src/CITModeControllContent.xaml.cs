/*
 * Code-behind for a user control whose content is declared entirely in its XAML; the constructor
 * only loads that markup through InitializeComponent.
 */
using System.Drawing;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Media3D;
using SolneDor.Base;
using Color = System.Drawing.Color;
using System.Windows;


namespace SolneDor.Controls
{
    /// <summary>
    /// Interaktionslogik für CITModeControllContent.xaml
    /// </summary>
    public partial class CITModeControllContent : UserControl
    {
        public CITModeControllContent()
        {
            InitializeComponent();
        }
    }
}
