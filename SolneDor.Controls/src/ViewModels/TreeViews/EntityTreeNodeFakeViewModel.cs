using SolneDor.BusinessLogic;
using SolneDor.Base;

namespace SolneDor.Controls.ViewModels.TreeViews
{
    /// <summary>
    /// Tree node for fake nodes.
    /// <para>
    /// These are nodes that are UI container and that (at least from a Devexpress pov) do
    /// not have counterparts in the model they are representing / showing.
    /// </para>
    /// <para>
    /// Fake nodes can be inserted wherever child entities of the same type should be grouped
    /// together and shown in their own branch. An example usage for such a fake branch is
    /// the configuration trees "Events" branch containing all the <c>EntityType.EventInstance</c>
    /// logical children of a <c>EntityType.FolderEntities</c> branch.
    /// </para>
    /// </summary>
    public class EntityTreeNodeFakeViewModel : EntityTreeNodeViewModel
    {
        #region Constructors

        /// <summary>
        /// Creates a new instance of the <see cref="EntityTreeNodeFakeViewModel"/> for the
        /// fake node specified by the <paramref name="parent"/> node.
        /// </summary>
        /// <param name="parent"></param>
        /// <param name="loadingLogic">
        /// The children loading logic. Can be set to <see cref="TreeLoadingLogic.None"/> to
        /// prevent any lazy loading of child nodes occuring.
        /// </param>
        /// <param name="visibilityLogic">
        /// The visibility logic used for this node.
        /// </param>
        public EntityTreeNodeFakeViewModel( EntityTreeNodeViewModel parent,
                                            TreeLoadingLogic loadingLogic,
                                            TreeVisibilityLogic visibilityLogic )
        {
            // A fake node has no entity model, so it is set up with null.
            SetModel( null, parent, loadingLogic, visibilityLogic );
        }

        #endregion

        #region Virtual properties / methods
        /// <summary>
        /// Sealed so that subclasses cannot restore the entity-based setup, which would assume a
        /// model.
        /// </summary>
        protected override sealed void SetModel(LightweightEntity userEntity,
                                                EntityTreeNodeViewModel parent,
                                                TreeLoadingLogic loadingLogic,
                                                TreeVisibilityLogic visibilityLogic)
        {
            LoadingLogic = loadingLogic;
            VisibilityLogic = visibilityLogic;

            // The parent is required: it is used below with no null check.
            Parent = parent;
            ClearNodes();
            ClearInvisibleNodes();

            UpdateName();
            UpdateVisible();
            
            // The node adds itself to its parent, so the constructor alone puts it into the tree.
            Parent.Nodes.Add(this);
        }

        protected override void UpdateName()
        {
            Text = FakeNode;
        }

        private void UpdateVisible()
        {
            IsVisible = true;
        }

        /// <summary>
        /// The hooks below for child and entity changes do nothing, because the node has no model
        /// whose changes it could follow.
        /// </summary>
        protected override void ProcessChildModels() { }
        protected override void ProcessChildModel(LightweightEntity childModel, EntityTreeNodeViewModel parent) { }
        protected override void OnLogicalChildAdded(long id) { }
        protected override void OnLogicalChildRemoved(long id) { }
        protected override void OnPhysicalChildRemoved(long id) { }

        protected override EntityTreeNodeViewModel CreateNewTreeNodeViewModel()
        {
            return new EntityTreeNodeFakeViewModel( this, LoadingLogic, VisibilityLogic );
        }
        
        protected override void SortNodes() { }
        
        /// <summary>
        /// Compared by reference, since there is no entity ID to compare.
        /// </summary>
        public override bool Equals(EntityTreeNodeViewModel that)
        {
            return this == that;
        }

        #endregion

        #region Static members
        private static string FakeNode = "FakeNode";

        #endregion

        public override string ToString()
        {
            return Text;
        }

        /// <summary>
        /// Always false, so a fake node never matches a type filter.
        /// </summary>
        protected override bool IsEqualOrSubtypeOf(EntityType superType, EntityType typeToCheck)
        {
           return false;
        }
    }
}
