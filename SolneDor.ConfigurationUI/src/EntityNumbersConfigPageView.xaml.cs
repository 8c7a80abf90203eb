/*
 * Code-behind for a WPF user control whose content comes entirely from its paired XAML markup.
 */
using SolneDor.Controls.ViewModels;
using System.Windows;
using System.Windows.Controls;
using SolneDor.BusinessLogic;
using SolneDor.Controls;
using SolneDor.Controls.Converters;

namespace SolneDor.ConfigurationUI
{
    /// <summary>
    /// Interaction logic for EntityNumbersConfigPageView.xaml
    /// </summary>
    public partial class EntityNumbersConfigPageView : UserControl
    {
        public EntityNumbersConfigPageView()
        {
            // Builds the element tree declared in XAML.
            InitializeComponent();
        }
    }
}
