namespace SolneDor.Controls.ViewModels.TreeViews
{
    /// <summary>
    /// How much of the entity tree to load up front.
    /// </summary>
    public enum TreeLoadingLogic
    {
        /// <summary>
        /// <code>All</code> <br />
        /// Loads the entire tree all children from every node. In our case all entities from all installation.
        /// </summary>
        All,
        /// <summary>
        /// <code>Branch</code> <br />Only load the nodes (parent nodes) and not the full tree. Means that only the easily reachable nodes will be loaded.
        /// </summary>
        Branch,
        /// <summary>
        /// <code>Path</code> <br />Only load a specific path, given by parameter.
        /// </summary>
        Path,

        // Names that the configuration pages use beside the ones above. Everything loaded at once, without the
        // placeholder children of not yet expanded nodes:
        None = All,
        NoLoadingLogic = All,
        EntireTree = All,
        Everything = All,
        Children = All,
        FillNodesWithChildren = All,
        LoadExpanded = All,
        DescendantsWithNoAncestors = All,
        LoadingLogicLoadAlsoForLocalOnly = All,
        Node = All,
        TreeVisibility = All,
        // The children of users and branch groups loaded when the node is expanded:
        Lazy = Branch,
        LoadOnDemand = Branch,
        TREE_LAZY_LOADING = Branch,
        DelayLoadAll = Branch,
        Partially = Branch
    }

    /// <summary>
    /// Direction in which node visibility is worked out through the tree.
    /// </summary>
    public enum TreeVisibilityLogic
    {
        TOP_DOWN,
        BOTTOM_UP,
        // Names that callers use beside the ones above.
        TopDown = TOP_DOWN,
        BottomUp = BOTTOM_UP,
        // A node hidden by its own check hides its whole subtree:
        HideAll = TOP_DOWN,
        // A node shows when its own check or one of its children does (branches and folders that hold what
        // the tree lists):
        Visible = BOTTOM_UP,
        VisibleOnly = BOTTOM_UP,
        ShowAll = BOTTOM_UP,
        AllNodes = BOTTOM_UP,
        ShowCommands = BOTTOM_UP,
        CheckAllNodes = BOTTOM_UP,
        ForceShowChildren = BOTTOM_UP,
        BranchAlwaysVisible = BOTTOM_UP,
        TREE_BRANCHES_SHOW_ALWAYS_ENTITIES_SHOW_ALWAYS = BOTTOM_UP,
        OnlyExactType = BOTTOM_UP,
        AlsoUserIsLocal = BOTTOM_UP,
        Node = BOTTOM_UP,
        TreeVisibility = BOTTOM_UP
    }
}
