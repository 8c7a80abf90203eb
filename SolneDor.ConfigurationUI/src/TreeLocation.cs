using SolneDor.Base;

namespace SolneDor.ConfigurationUI
{
    /// <summary>
    /// Object that contains all information needed to move an entity in the TreeView. 
    /// </summary>
    public sealed class TreeLocation
    {
        /// <summary>
        /// Gets the EntityID.
        /// </summary>
        /// <value>The EntityID of the moved entity.</value>
        internal long EntityID { get; private set; }
        /// <summary>
        /// Gets the parent id.
        /// </summary>
        /// <value>The parent id of the moved entity.</value>
        internal long ParentID { get; private set; }
        /// <summary>
        /// Gets the index.
        /// </summary>
        /// <value>The index the moved entity is moved to.</value>
        internal int Index { get; private set; }
        /// <summary>
        /// Gets the type of the tree.
        /// </summary>
        /// <value>The type of tree the entity is in.</value>
        internal TreeType TreeType { get; private set; }
        
        /// <summary>
        /// Initializes a new instance of the <see cref="TreeLocation"/> class.
        /// </summary>
        /// <param name="entityID">The entity ID.</param>
        /// <param name="parentID">The parent ID.</param>
        /// <param name="index">The index.</param>
        /// <param name="treeType">Type of the tree.</param>
        internal TreeLocation(long entityID, long parentID, int index, TreeType treeType)
        {
            EntityID = entityID;
            ParentID = parentID;
            // Index is the target position among the children of ParentID, as given by the caller;
            // it is stored without checking.
            Index = index;
            TreeType = treeType;
        }
    }
}
