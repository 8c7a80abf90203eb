/*
 * Code-behind for a user control that only loads its XAML markup through InitializeComponent and
 * adds no logic.
 */
using System.Windows.Controls;

namespace SolneDor.ConfigurationUI
{
    /// <summary>
    /// Interaktionslogik für MultiConfigDropDownImageIdentifier.xaml
    /// </summary>
    public partial class MultiConfigDropDownImageIdentifier : UserControl
    {
        public MultiConfigDropDownImageIdentifier()
        {
            InitializeComponent();
        }
    }
}
