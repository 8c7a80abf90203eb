/*
 * Hosts a user control whose code-behind only loads its XAML-defined content; it holds no state
 * and handles no events in code.
 */
using System.Diagnostics.Contracts;
using System.Windows;
using System.Windows.Controls;
using SolneDor.Base;
using SolneDor.Controls.BVI;

namespace SolneDor.Controls
{
    /// <summary>
    /// Interaction logic for AccessControlModeBU.xaml
    /// </summary>
    public partial class AccessControlModeBU : System.Windows.Controls.UserControl
    {
        public AccessControlModeBU()
        {
            InitializeComponent();
        }
    }
}
