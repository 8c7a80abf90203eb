/*
 * Adds style resources to the view's own Resources before InitializeComponent loads the XAML.
 */
using System.Diagnostics.CodeAnalysis;

namespace SolneDor.Controls
{
    public partial class ErrorOverlayView
    {
        public ErrorOverlayView()
        {
            ResourceDictionaryExtensions.AddStyleResources(this.Resources);
            InitializeComponent();
        }
    }
}
