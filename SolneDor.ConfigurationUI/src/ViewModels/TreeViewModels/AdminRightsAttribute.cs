/*
 * Three admin rights levels with implicit values 0, 1 and 2.
 */
namespace SolneDor.ConfigurationUI.ViewModels.TreeViewModels
{
    public enum AdminRightsAttribute
    {
        CREATE_DELETE,
        EDIT,
        VIEW
    }
}
