using SolneDor.ImageResources;

namespace SolneDor.ClientUI.TreeHelper {
    /// <summary>
    /// Indicates whether an element can be selected.
    /// </summary>
    public interface ISelectable {
        /// <summary>
        /// Determines if the given item can be selected.
        /// </summary>
        bool IsSelected { get; set; }
    }

    /// <summary>
    /// Base interface for items that can be used in tree nodes.
    /// </summary>
    public interface INode {
        /// <summary>
        /// Id of the entity.
        /// </summary>
        long Id { get; }

        /// <summary>
        /// Name of the entity.
        /// </summary>
        string Name { get; }

        /// <summary>
        /// Determines if this node is expanded in the tree.
        /// </summary>
        bool? IsExpanded { get; set; }

        /// <summary>
        /// Determines if the given item can be selected.
        /// </summary>
        bool IsSelected { get; set; }

        /// <summary>
        /// Image to display left of <see cref="Name"/>.
        /// </summary>
        ImageIdentifier Image { get; }

        /// <summary>
        /// Parent of this node. Used when deleting a device or encoder triggered on the client.
        /// </summary>
        BaseNodeViewModel Parent { get; set; }
    }
}
