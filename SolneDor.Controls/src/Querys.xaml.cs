/*
 * Code-behind for the queries view. Its UpdateTab handler asks the counting tab view model to
 * rebuild its charts, so DataContext must be a QuerysViewModel.
 */
using System.Windows;
using System.Windows.Controls;
using SolneDor.Controls.ViewModels.Counting;

namespace SolneDor.Controls
{
    /// <summary>
    /// Interaction logic for Querys.xaml
    /// </summary>
    public partial class Querys : UserControl
    {
        public Querys()
        {
            InitializeComponent();
        }

        private void UpdateTab(object sender, RoutedEventArgs e)
        {
            ((QuerysViewModel) DataContext).CountingTabVm.CreateCharts();
        }
    }
}
