/*
 * Searches a tree of EntityTreeNodeViewModel nodes from a given start node, either among its
 * direct children or through the whole subtree. The subtree searches use an explicit stack instead
 * of recursion. Each search either stops at the first match or collects every match, and two of
 * them walk the InvisibleNodes collections rather than Nodes. The forceLoad flag decides whether
 * children are initialized on the way down; without it, only nodes whose children are already
 * initialized are descended into.
 */
using System.Collections.Generic;

namespace SolneDor.Controls.ViewModels.TreeViews
{
    public static class EntityTreeNodeViewModelExtensions
    {
        /// <summary>
        /// Finds the direct child node.
        /// </summary>
        /// <param name="startNode">The start node.</param>
        /// <param name="predicate">The predicate.</param>
        /// <param name="forceLoad">if set to <c>true</c> [force load].</param>
        /// <returns></returns>
        public static EntityTreeNodeViewModel FindDirectChildNode(this EntityTreeNodeViewModel startNode, System.Predicate<EntityTreeNodeViewModel> predicate,
            bool forceLoad)
        {
            // Children are loaded only when requested and not yet initialized; without forceLoad,
            // Nodes is enumerated in whatever state it is in.
            if (forceLoad)
            {
                if (!startNode.NodesInitialized())
                {
                    startNode.NodesInitialize();
                }
            }

            // Returns the first match in the order of Nodes, or null when none matches, including
            // when the child list is empty.
            foreach (EntityTreeNodeViewModel node in startNode.Nodes)
            {
                if (predicate.Invoke(node))
                {
                    return node;
                }
            }
            return null;
        }


        /// <summary>
        /// Finds the specified predicate.
        /// </summary>
        /// <param name="startNode">The start node.</param>
        /// <param name="predicate">The predicate.</param>
        /// <param name="forceLoad">if set to <c>true</c> [force load].</param>
        /// <returns></returns>
        public static EntityTreeNodeViewModel FindNode(this EntityTreeNodeViewModel startNode, System.Predicate<EntityTreeNodeViewModel> predicate, bool forceLoad)
        {
            Stack<EntityTreeNodeViewModel> recursiveStack = new Stack<EntityTreeNodeViewModel>();
            // The start node itself is tested first, so it can be the result.
            recursiveStack.Push(startNode);
            while (recursiveStack.Count > 0)
            {
                EntityTreeNodeViewModel currentNode = recursiveStack.Pop();
                if (predicate.Invoke(currentNode))
                {
                    return currentNode;
                }
                // Unlike FindDirectChildNode, this calls NodesInitialize for every visited node
                // when forceLoad is set, without checking NodesInitialized first.
                if (forceLoad)
                {
                    currentNode.NodesInitialize();
                }
                // Without forceLoad, subtrees whose children are not yet initialized are skipped,
                // so a match inside them is not found.
                if (currentNode.NodesInitialized())
                {
                    foreach (EntityTreeNodeViewModel node in currentNode.Nodes)
                    {
                        // Siblings are pushed in order and popped in reverse: for children A, B,
                        // C, the subtree under C is searched fully before B and then A, so with
                        // several matches the one returned is not necessarily the first in display
                        // order.
                        recursiveStack.Push(node);
                    }
                }
            }
            // Reached only when the stack has emptied without any visited node matching.
            return null;
        }

        /// <summary>
        /// Finds all nodes.
        /// </summary>
        /// <param name="startNode">The start node.</param>
        /// <param name="predicate">The predicate.</param>
        /// <param name="forceLoad">if set to <c>true</c> [force load].</param>
        /// <returns></returns>
        public static List<EntityTreeNodeViewModel> FindAllNodes(this EntityTreeNodeViewModel startNode, System.Predicate<EntityTreeNodeViewModel> predicate, bool forceLoad)
        {
            // Collects every match in depth-first pre-order, with siblings visited last to first
            // as in FindNode; returns an empty list, never null, when nothing matches.
            List<EntityTreeNodeViewModel> retVal = new List<EntityTreeNodeViewModel>();
            Stack<EntityTreeNodeViewModel> recursiveStack = new Stack<EntityTreeNodeViewModel>();
            recursiveStack.Push(startNode);
            while (recursiveStack.Count > 0)
            {
                EntityTreeNodeViewModel currentNode = recursiveStack.Pop();
                if (predicate.Invoke(currentNode))
                {
                    retVal.Add(currentNode);
                }
                if (forceLoad)
                {
                    currentNode.NodesInitialize();
                }
                if (currentNode.NodesInitialized())
                {
                    foreach (EntityTreeNodeViewModel node in currentNode.Nodes)
                    {
                        recursiveStack.Push(node);
                    }
                }
            }
            return retVal;
        }


        /// <summary>
        /// Finds the invisible node.
        /// </summary>
        /// <param name="startNode">The start node.</param>
        /// <param name="predicate">The predicate.</param>
        /// <param name="forceLoad">if set to <c>true</c> [force load].</param>
        /// <returns></returns>
        public static EntityTreeNodeViewModel FindInvisibleNode(this EntityTreeNodeViewModel startNode, System.Predicate<EntityTreeNodeViewModel> predicate, bool forceLoad)
        {
            Stack<EntityTreeNodeViewModel> recursiveStack = new Stack<EntityTreeNodeViewModel>();
            recursiveStack.Push(startNode);
            while (recursiveStack.Count > 0)
            {
                EntityTreeNodeViewModel currentNode = recursiveStack.Pop();
                if (predicate.Invoke(currentNode))
                {
                    return currentNode;
                }
                if (forceLoad)
                {
                    currentNode.NodesInitialize();
                }
                if (currentNode.NodesInitialized())
                {
                    // Same search as FindNode, but it descends through InvisibleNodes; the descent
                    // is still gated by NodesInitialized.
                    foreach (EntityTreeNodeViewModel node in currentNode.InvisibleNodes)
                    {
                        recursiveStack.Push(node);
                    }
                }
            }
            return null;
        }
        /// <summary>
        /// Finds all invisible nodes.
        /// </summary>
        /// <param name="startNode">The start node.</param>
        /// <param name="predicate">The predicate.</param>
        /// <param name="forceLoad">if set to <c>true</c> [force load].</param>
        /// <returns></returns>
        public static List<EntityTreeNodeViewModel> FindAllInvisibleNodes(this EntityTreeNodeViewModel startNode, System.Predicate<EntityTreeNodeViewModel> predicate, bool forceLoad)
        {
            List<EntityTreeNodeViewModel> retVal = new List<EntityTreeNodeViewModel>();
            Stack<EntityTreeNodeViewModel> recursiveStack = new Stack<EntityTreeNodeViewModel>();
            recursiveStack.Push(startNode);
            while (recursiveStack.Count > 0)
            {
                EntityTreeNodeViewModel currentNode = recursiveStack.Pop();
                if (predicate.Invoke(currentNode))
                {
                    retVal.Add(currentNode);
                }
                if (forceLoad)
                {
                    currentNode.NodesInitialize();
                }
                if (currentNode.NodesInitialized())
                {
                    // Descends through InvisibleNodes like FindInvisibleNode while collecting
                    // every match as FindAllNodes does.
                    foreach (EntityTreeNodeViewModel node in currentNode.InvisibleNodes)
                    {
                        recursiveStack.Push(node);
                    }
                }
            }
            return retVal;
        }
    }
}
