namespace SolneDor.Controls.ViewModels.ListViewModels
{
    /// <summary>
    /// Which branches of the installation an entity selection list takes its entities from, seen from the given
    /// branch.
    /// </summary>
    public enum EntitySelectionBranches
    {
        SelectedBranch,
        IncludeSubBranches,
        AllBranches
    }
}
