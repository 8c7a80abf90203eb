using System.Windows;
using SolneDor.Controls.ViewModels.LPR;

namespace SolneDor.Controls.LPR
{
    /// <summary>
    /// Window of the LPR master data editor (an LPRMasterDataEditPanelViewModel).
    /// </summary>
    public partial class LPRMasterDataEditPanel : Window
    {
        public LPRMasterDataEditPanel()
        {
            InitializeComponent();
        }

        public void SetViewModel(LPRMasterDataEditPanelViewModel viewModel)
        {
            DataContext = viewModel;
        }
    }
}
