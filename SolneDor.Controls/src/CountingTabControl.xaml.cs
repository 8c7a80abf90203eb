/*
 * Code-behind for the counting tab control; it only loads the content defined in its XAML and adds
 * no logic.
 */
using System.Windows;
using System.Windows.Controls;
using SolneDor.BusinessLogic;

namespace SolneDor.Controls
{
    /// <summary>
    /// Interaction logic for CountingTabControl.xaml
    /// </summary>
    public partial class CountingTabControl : UserControl
    {
        public CountingTabControl()
        {
            InitializeComponent();
        }
    }
}
