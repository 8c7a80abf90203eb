/*
 * Code-behind for an error overlay control that adds the shared style resources to its own
 * Resources before InitializeComponent loads its XAML.
 */
using SolneDor.Base;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;

namespace SolneDor.Controls.GridObjects
{
    /// <summary>
    /// Interaction logic for ErrorOverlayView.xaml
    /// </summary>
    public partial class ErrorOverlayView : UserControl
    {
        public ErrorOverlayView()
        {
            ResourceDictionaryExtensions.AddStyleResources(Resources);
            InitializeComponent();
        }


    }
}
