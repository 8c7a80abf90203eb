using System;
using System.Collections.Generic;
using System.Linq;

namespace SolneDor.Controls.ViewModels.TreeViews
{
    /// <summary>
    /// Extentsion methods for finding nodes in an <see cref="EntityTreeViewModel"/>.
    /// </summary>
    public static class EntityTreeViewModelExtensions
    {        
        /// <summary>
        /// Traverses a tree of <see cref="EntityTreeNodeViewModel">EntityTreeNodeViewModels</see>
        /// recursively and returns all nodes that match the condition defined by the specified predicate.
        /// </summary>
        /// <param name="tree">
        /// The <see cref="EntityTreeViewModel"/> to traverse.
        /// </param>
        /// <param name="predicate">
        /// The delegate that defines the conditions of the nodes to search for.
        /// </param>
        /// <param name="forceLoad">
        /// Indicates if nodes should be forced to load. Else they will only
        /// be traversed if they are already loaded.
        /// </param>
        /// <returns>
        /// A <see cref="List{T}"/> containing all nodes found.
        /// </returns>
        public static List<EntityTreeNodeViewModel> FindAllNodes(this EntityTreeViewModel tree, Predicate<EntityTreeNodeViewModel> predicate, bool forceLoad)
        {
            // Results keep root order. Each root's matches are added in the order its own search
            // returns them.
            var nodes = new List<EntityTreeNodeViewModel>();
            
            foreach( EntityTreeNodeViewModel root in tree.Roots )
            {
                nodes.AddRange(root.FindAllNodes( predicate, forceLoad ) );
            }  
            return nodes;
        }

        /// <summary>
        /// Traverses a tree of <see cref="EntityTreeNodeViewModel">EntityTreeNodeViewModels</see>
        /// recursively and returns all the first node that matches the condition defined by the
        /// specified predicate.
        /// </summary>
        /// <param name="tree">
        /// The <see cref="EntityTreeViewModel"/> to traverse.
        /// </param>
        /// <param name="predicate">
        /// The delegate that defines the conditions of the node to search for.
        /// </param>
        /// <param name="forceLoad">
        /// Indicates if nodes should be forced to load. Else they will only
        /// be traversed if they are already loaded.
        /// </param>
        /// <returns>
        /// The first node found.
        /// </returns>
        public static EntityTreeNodeViewModel FindNode(this EntityTreeViewModel tree, Predicate<EntityTreeNodeViewModel> predicate, bool forceLoad)
        {
            // Roots are searched in order and the search stops at the first root that yields a
            // match.
            foreach( EntityTreeNodeViewModel root in tree.Roots )
            {
                var node = root.FindNode( predicate, forceLoad );
                if( node != null )
                    return node;
            }
            return null;
        }

        /// <summary>
        /// Tries to find the selected node. First tries to use the <see cref="EntityTreeViewModel.SelectedEntry"/>
        /// property first.
        /// Then tries to find a loaded node.
        /// </summary>
        /// <param name="tree">
        /// The <see cref="EntityTreeViewModel"/> to search in.
        /// </param>
        /// <returns>
        /// The selected node. If there has not been found any, <c>null</c>.
        /// </returns>
        public static EntityTreeNodeViewModel FindSelectedNode(this EntityTreeViewModel tree)
        {
            EntityTreeNodeViewModel selectedNode = tree.SelectedEntry;

            if( selectedNode == null )
            {
                // The fallback search does not force loading, so a selected node whose branch is
                // not loaded is not found and null is returned.
                selectedNode = tree.FindNode( n => n.IsSelected, false );
            }

            return selectedNode;
        }

        /// <summary>
        /// Finds all checked nodes in this tree.
        /// </summary>
        /// <returns>
        /// A <see cref="List{T}"/> containing all nodes found.
        /// </returns>
        public static List<EntityTreeNodeViewModel> FindCheckedNodes(this EntityTreeViewModel tree)
        {
            return tree.FindAllNodes(n => n.IsChecked, false);
        }

        /// <summary>
        /// Returns null for a root node or for the last child of its parent.
        /// </summary>
        private static EntityTreeNodeViewModel NextSibling(EntityTreeNodeViewModel node)
        {
            var parent = node.Parent;

            if (parent != null)
            {
                var index = parent.Nodes.IndexOf(node) + 1;
                if (index < parent.Nodes.Count)
                {
                    return parent.Nodes[index];
                }
            }

            return null;
        }

        /// <summary>
        /// Returns the root that follows the specified root, or null for the last root.
        /// </summary>
        private static EntityTreeNodeViewModel NextRoot(EntityTreeViewModel tree, EntityTreeNodeViewModel root)
        {
            var found = false;
            foreach (EntityTreeNodeViewModel r in tree.Roots)
            {
                if (found)
                    return r;
                if (r == root)
                    found = true;
            }

            return null;
        }

        /// <summary>
        /// Steps to the next node in a depth-first walk: first child if there is one, otherwise the
        /// next sibling of the node or of its nearest ancestor that has one. Returns null after the
        /// last node.
        /// </summary>
        public static EntityTreeNodeViewModel NextVisibleNode(this EntityTreeViewModel tree, EntityTreeNodeViewModel node, bool forceLoad)
        {
            // Sorting is suspended while the children load, so they are sorted once afterwards
            // rather than once for each insertion.
            if (forceLoad && !node.NodesInitialized())
            {
                node.SuspendSort();
                node.NodesInitialize();
                node.ResumeSort();
                node.SortNodesRecursive();
            }

            // Without forceLoad, children that are not loaded are skipped and the walk moves on to
            // siblings.
            if (node.NodesInitialized() && node.Nodes.Count > 0)
                return node.Nodes[0];

            for (var current = node; current != null; current = current.Parent)
            {
                var result = current.Parent != null ? NextSibling(current) : NextRoot(tree, current);
                if (result != null)
                    return result;
            }

            return null;
        }
    }
}
