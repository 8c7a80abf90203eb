using SolneDor.ClientUI.ViewModels;
using SolneDor.Controls;

namespace SolneDor.ClientUI
{
    /// <summary>
    /// The LPR master data editor (the LPR master data menu command).
    /// </summary>
    public partial class LPRMasterDataEditPanel : DefaultWindowBase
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
