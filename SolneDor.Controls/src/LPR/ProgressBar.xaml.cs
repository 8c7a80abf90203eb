using System.Windows;
using SolneDor.Controls.ViewModels.LPR;

namespace SolneDor.Controls.LPR
{
    /// <summary>
    /// Window showing the progress of a long import or export from its ProgressBarViewModel.
    /// </summary>
    public partial class ProgressBar : Window
    {
        public ProgressBar()
        {
            InitializeComponent();
        }

        public void SetViewModel(ProgressBarViewModel viewModel)
        {
            DataContext = viewModel;
        }

        private void Cancel_Click(object sender, RoutedEventArgs e)
        {
            (DataContext as ProgressBarViewModel)?.OnCancelled?.Invoke();
            Close();
        }
    }
}
