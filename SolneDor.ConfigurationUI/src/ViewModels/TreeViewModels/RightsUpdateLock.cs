/*
 * Explicit values: AllAttribute is 1 and RightsAttribute is 2.
 */
namespace SolneDor.ConfigurationUI.ViewModels.TreeViewModels
{
    public enum RightsUpdateLock
    {
        None = 0,
        RightsAttribute = 2,
        AllAttribute = 1
    }
}
