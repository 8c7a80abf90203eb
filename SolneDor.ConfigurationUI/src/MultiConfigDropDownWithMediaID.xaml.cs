/*
 * Code-behind for a drop-down setting editor with a media ID; the constructor only loads the
 * markup.
 */
using System.Windows.Controls;

namespace SolneDor.ConfigurationUI
{
    /// <summary>
    /// Interactionlogic for MultiConfigDropDownWithMediaID.xaml
    /// </summary>
    public partial class MultiConfigDropDownWithMediaID 
    {
        public MultiConfigDropDownWithMediaID()
        {
            InitializeComponent();
        }


    }
}
