/*
 * Code-behind for a text box setting editor; its constructor only loads the markup.
 */
using System.Windows.Controls;

namespace SolneDor.ConfigurationUI
{
    /// <summary>
    /// Interactionlogic for MultiConfigTextBox.xaml
    /// </summary>
    public partial class MultiConfigTextBox
    {
        public MultiConfigTextBox()
        {
            InitializeComponent();
        }
    }
}
