/*
 * Code-behind for a WPF user control that only loads its XAML and adds no logic.
 */
using SolneDor.Controls.ViewModels;
using SolneDor.Controls;
using System.Windows.Controls;
using System.Windows;
using SolneDor.Controls.Converters;

namespace SolneDor.ConfigurationUI
{
    /// <summary>
    /// Interaction logic for EntityNumbersView.xaml
    /// </summary>
    public partial class EntityNumbersView : UserControl
    {
        public EntityNumbersView()
        {
            // Creates the markup-defined elements.
            InitializeComponent();
        }
    }
}
