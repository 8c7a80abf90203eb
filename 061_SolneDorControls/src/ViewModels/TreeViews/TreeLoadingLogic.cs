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
        // Names the rights trees use: the whole tree, and the nodes reached as they are expanded.
        Everything = All,
        LoadExpanded = Branch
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
        // The rights trees' names: every node that passes its own check shown, or a branch hidden unless a node below it
        // is shown.
        ShowAll = TOP_DOWN,
        HideAll = BOTTOM_UP
    }
}
