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
        AllBranches,

        // Other spellings the configuration pages use. The given branch alone: the layer's own branch, from which
        // its cameras, profiles, device managements and buttons' video sources are taken.
        SINGLE_BRANCH = SelectedBranch,
        MY_BRANCHES = SelectedBranch,
        CurrentBranch = SelectedBranch,
        OnlyCurrentBranch = SelectedBranch,
        LocalBranch = SelectedBranch,
        Local = SelectedBranch,
        Self = SelectedBranch,
        MainBranch = SelectedBranch,
        LayerGroup = SelectedBranch,
        Camera = SelectedBranch,
        Profile = SelectedBranch,
        Devices = SelectedBranch,
        CoreServer = SelectedBranch,
        Config = SelectedBranch,
        OtherBranch = SelectedBranch,

        // The given branch with the branches below it (MY_BRANCHES | CHILD_BRANCHES is this too).
        CHILD_BRANCHES = IncludeSubBranches,
        Children = IncludeSubBranches,
        IncludeBranch = IncludeSubBranches,
        WholeBranch = IncludeSubBranches,
        SelectedBranchAndSubBranchesOnly = IncludeSubBranches,

        // Every branch: the central and distributed servers' entities, and the copy wizards' targets.
        ALL_BRANCHES = AllBranches,
        AllFolders = AllBranches,
        Global = AllBranches,
        Distributed = AllBranches,
        ServerCmsBranch = AllBranches
    }
}
