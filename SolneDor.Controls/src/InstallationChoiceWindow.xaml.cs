using System.Windows;

namespace SolneDor.Controls
{
    /// <summary>
    /// Dialog in which one of several installations is chosen, through an InstallationChoiceListViewModel.
    /// </summary>
    public partial class InstallationChoiceWindow : Window
    {
        public InstallationChoiceWindow()
        {
            InitializeComponent();
        }
    }
}
