/*
 * Code-behind for a WPF user control whose content and layout are defined in its XAML.
 */
using System.Windows;
using System.Windows.Controls;

namespace SolneDor.ConfigurationUI
{
    /// <summary>
    /// Interaction logic for AccessControlAreaGeneralConfigPageView.xaml
    /// </summary>
    public partial class AccessControlAreaGeneralConfigPageView : UserControl
    {
        public AccessControlAreaGeneralConfigPageView()
        {
            // Loads the XAML-defined elements; they do not exist until this call runs.
            InitializeComponent();
        }
    }
}
