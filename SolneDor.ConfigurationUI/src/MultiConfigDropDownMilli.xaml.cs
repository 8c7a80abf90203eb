/*
 * Code-behind for a drop-down setting editor; its constructor only loads the markup and adds no
 * logic.
 */
using System.Windows.Controls;

namespace SolneDor.ConfigurationUI
{
    /// <summary>
    /// Interactionlogic for MultiConfigDropDownMilli.xaml
    /// </summary>
    public partial class MultiConfigDropDownMilli
    {
        public MultiConfigDropDownMilli()
        {
            InitializeComponent();
        }
    }
}
