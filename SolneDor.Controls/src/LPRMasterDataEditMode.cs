/*
 * Three modes for master data: viewing, adding or editing.
 */
namespace SolneDor.Controls
{
    public enum LPRMasterDataEditMode
    {
        VIEW, ADD, EDIT
    }

}
