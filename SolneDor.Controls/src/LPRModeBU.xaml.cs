/*
 * Code-behind for a user control whose only logic is loading its XAML-defined content.
 */
using SolneDor.Base;
using System.Windows;
using System.Windows.Controls;

namespace SolneDor.Controls
{
    /// <summary>
    /// Interaktionslogik für LPRModeBU.xaml
    /// </summary>
    public partial class LPRModeBU : UserControl
    {
        public LPRModeBU()
        {
            InitializeComponent();
        }
    }
}
