/*
 * Code-behind for a drop-down setting editor with degrees; the constructor only loads the markup,
 * adding no logic.
 */
using System.Windows.Controls;

namespace SolneDor.ConfigurationUI
{
    /// <summary>
    /// Interactionlogic for MultiConfigDropDownWithDegree.xaml
    /// </summary>
    public partial class MultiConfigDropDownWithDegree 
    {
        public MultiConfigDropDownWithDegree()
        {
            InitializeComponent();
        }
    }
}
