/*
 * Provides extension methods for searching and walking an entity tree view model. FindNode and
 * FindAllNodes delegate to each root's own search in root order. The selected-node and
 * checked-node lookups build on those searches and pass forceLoad false. NextVisibleNode returns a
 * pre-order successor: the node's first child if it has loaded children, otherwise the nearest
 * following sibling of the node or of one of its ancestors, found through the private NextSibling
 * helper.
 */
using SolneDor.BusinessLogic;
using SolneDor.Base;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;

namespace SolneDor.Controls
{
    public static class EntityTreeViewModelExtensions
    {
        /// <summary>
        /// Results are concatenated root by root. The list is empty when there are no roots or no
        /// node matches.
        /// </summary>
        public static List<EntityTreeNodeViewModel> FindAllNodes(this EntityTreeViewModel tree, Predicate<EntityTreeNodeViewModel> predicate, bool forceLoad)
        {
            var returnList = new List<EntityTreeNodeViewModel>();
            foreach (var model in tree.Roots)
            {
                returnList.AddRange(model.FindAllNodes(predicate, forceLoad));
            }
            return returnList;
        }

        /// <summary>
        /// Returns the first match in root order, stopping at the first root whose subtree yields a
        /// node, or null when none does.
        /// </summary>
        public static EntityTreeNodeViewModel FindNode(this EntityTreeViewModel tree, Predicate<EntityTreeNodeViewModel> predicate, bool forceLoad)
        {
            foreach (var model in tree.Roots)
            {
                var node = model.FindNode(predicate, forceLoad);
                if (node != null)
                {
                    return node;
                }
            }
            return null;
        }

        public static EntityTreeNodeViewModel FindSelectedNode(this EntityTreeViewModel tree)
        {
            // This is the fastest possibillity, if the selected node is already loaded
            var selectedNode = tree.SelectedEntry;

            // If not found, use the tree traversal
            if (selectedNode == null)
            {
                selectedNode = tree.FindNode(n => n.IsSelected, false);
            }
            return selectedNode;
        }

        public static List<EntityTreeNodeViewModel> FindCheckedNodes(this EntityTreeViewModel tree)
        {
            return tree.FindAllNodes(n => n.IsChecked, false);
        }

        /// <summary>
        /// Null for the last child or the last root.
        /// </summary>
        private static EntityTreeNodeViewModel NextSibling(this EntityTreeViewModel tree, EntityTreeNodeViewModel node)
        {
            EntityTreeNodeViewModel parent = node.Parent;
            if (parent != null)
            {
                // Example: with three children and the node at index 2, idx becomes 3, which is
                // not less than Count, so the method returns null.
                int idx = parent.Nodes.IndexOf(node) + 1;
                if (idx < parent.Nodes.Count)
                {
                    return parent.Nodes[idx];
                }
            }
            else
            {
                var roots = tree.Roots.ToList();
                int idx = roots.IndexOf(node) + 1;
                // IndexOf gives -1 for a node that is not among the roots, so idx is 0; the idx >
                // 0 test then returns null instead of the first root.
                if (idx > 0 && idx < roots.Count)
                {
                    return roots[idx];
                }
            }
            return null;
        }

        public static EntityTreeNodeViewModel NextVisibleNode(this EntityTreeViewModel tree, EntityTreeNodeViewModel node, bool forceLoad)
        {
            // Ensure we REALY have all nodes
            if (forceLoad && !node.NodesInitialized())
            {
                // Sorting is suspended while the children are loaded, and a single recursive sort
                // runs afterwards.
                node.SuspendSort();
                node.NodesInitialize();
                node.ResumeSort();
                node.SortNodesRecursive();
            }
            if (node.NodesInitialized() && (node.Nodes.Count > 0))
            {
                // If this node has children, return first
                return node.Nodes[0];
            }
            else
            {
                // If not, go ups the three until we find the next sibling node
                for (EntityTreeNodeViewModel walkNode = node; walkNode != null; walkNode = walkNode.Parent)
                {
                    EntityTreeNodeViewModel newNode = tree.NextSibling(walkNode);
                    if (newNode != null)
                    {
                        return newNode;
                    }
                }
            }
            return null;
        }
    }
}
