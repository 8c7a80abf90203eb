/*
 * Three edit modes for master data: view, add or edit.
 */
namespace SolneDor.Controls.ViewModels.LPR
{
    public enum LPRMasterDataEditMode
    {
        VIEW, ADD, EDIT
    }
}
