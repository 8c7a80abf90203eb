/*
 * Hosts a user control whose code-behind only loads its XAML layout; it adds no state, event
 * handlers or members in code.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Forms;

namespace SolneDor.Controls
{
    /// <summary>
    /// Interaction logic for AccessControlModeResultView.xaml
    /// </summary>
    public partial class AccessControlModeResultView : System.Windows.Controls.UserControl
    {
        public AccessControlModeResultView()
        {
            InitializeComponent();
           
        }

     
    }



}
