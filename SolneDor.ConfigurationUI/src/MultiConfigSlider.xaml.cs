/*
 * Code-behind for a slider setting editor; its constructor only loads the markup.
 */
using System.Windows.Controls;

namespace SolneDor.ConfigurationUI
{
    /// <summary>
    /// Interactionlogic for MultiConfigSlider.xaml
    /// </summary>
    public partial class MultiConfigSlider
    {
        public MultiConfigSlider()
        {
            InitializeComponent();
        }
    }
}
