namespace SolneDor.Controls.ViewModels.Layers
{
    #region Usings

    using ViewModels.TreeViews;
    using BusinessLogic;

    #endregion

    /// <summary>
    /// This class provides a tree model for selecting grid layers
    /// </summary>
    public class GridLayerTreeViewModel : ExtendedEntityTreeViewModel
    {
        #region Constructor

        /// <summary>
        /// Creates a new instance of <see cref="GridLayerTreeViewModel"/>
        /// </summary>
        public GridLayerTreeViewModel(LightweightEntity rootNode) : base()
        {
            // One root built from rootNode, loaded by branch and filtered bottom-up, expanded so
            // its children show straight away.
            EntityTreeNodeViewModel root = CreateEntityTreeNodeViewModel();
            root.SetModel(rootNode, TreeLoadingLogic.Branch, TreeVisibilityLogic.BOTTOM_UP);
            root.IsExpanded = true;
            Roots.Add(root);
        }

        /// <summary>
        /// Makes every node in this tree a GridLayerTreeNodeViewModel, so its visibility rules
        /// apply throughout.
        /// </summary>
        protected override EntityTreeNodeViewModel CreateEntityTreeNodeViewModel()
        {
            return new GridLayerTreeNodeViewModel();
        }

        #endregion

    
    
    }
}
