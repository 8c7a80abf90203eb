/*
 * A user control whose content and behaviour come entirely from its markup.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;

namespace SolneDor.Controls
{
    public partial class UserManual : UserControl
    {
        public UserManual()
        {
            InitializeComponent();
        }
    }
}
