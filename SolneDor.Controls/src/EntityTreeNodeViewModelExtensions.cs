/*
 * Searches a tree of EntityTreeNodeViewModel nodes, either only among the direct children of a
 * node or through the whole subtree below it. The subtree searches walk depth-first with an
 * explicit stack and test the start node itself first; two of them follow the Nodes collections
 * and two follow InvisibleNodes. With forceLoad set, NodesInitialize is called on each visited
 * node so its children can be searched; otherwise the children of a node that reports
 * NodesInitialized false are skipped.
 */
using System;
using System.Collections.Generic;
using System.Windows;

namespace SolneDor.Controls
{
    public static class EntityTreeNodeViewModelExtensions
    {
        public static EntityTreeNodeViewModel FindDirectChildNode(this EntityTreeNodeViewModel startNode, Predicate<EntityTreeNodeViewModel> predicate, bool forceLoad)
        {
            // Initialization is only requested when the children are not set up yet; without
            // forceLoad the loop below enumerates Nodes in whatever state it is in.
            if(forceLoad && !startNode.NodesInitialized())
            {
                startNode.NodesInitialize();
            }
            foreach(EntityTreeNodeViewModel child in startNode.Nodes)
            {
                if(predicate(child))
                {
                    return child;
                }
            }
            // Null means no direct child matched; grandchildren are never tested.
            return null;
        }

        public static EntityTreeNodeViewModel FindNode(this EntityTreeNodeViewModel startNode, Predicate<EntityTreeNodeViewModel> predicate, bool forceLoad)
        {
            Stack<EntityTreeNodeViewModel> stack = new Stack<EntityTreeNodeViewModel>();
            // The start node is tested too, so it can be the result.
            stack.Push(startNode);

            while (stack.Count > 0)
            {
                EntityTreeNodeViewModel node = stack.Pop();
                if (predicate(node))
                {
                    return node;
                }
                if(forceLoad)
                {
                    // With forceLoad this is called on every visited node, even one already
                    // initialized, unlike in FindDirectChildNode.
                    node.NodesInitialize();
                }
                if(node.NodesInitialized())
                {
                    foreach (EntityTreeNodeViewModel tvm in node.Nodes)
                    {
                        // Children are pushed in collection order, so the last child is popped and
                        // tested first: for children A, B, C the order is C, then C's subtree,
                        // then B, then A.
                        stack.Push(tvm);
                    }
                }
            }
            return null;
        }

        public static List<EntityTreeNodeViewModel> FindAllNodes(this EntityTreeNodeViewModel startNode, Predicate<EntityTreeNodeViewModel> predicate, bool forceLoad)
        {
            List < EntityTreeNodeViewModel > result = new List<EntityTreeNodeViewModel>();

            Stack<EntityTreeNodeViewModel> stack = new Stack<EntityTreeNodeViewModel>();
            stack.Push(startNode);

            while (stack.Count > 0)
            {
                EntityTreeNodeViewModel node = stack.Pop();
                if (predicate(node))
                {
                    // A matching node is still descended into, so a match and its matching
                    // descendants all end up in the list, in pop order.
                    result.Add(node);
                }
                if (forceLoad)
                {
                    node.NodesInitialize();
                }
                if (node.NodesInitialized())
                {
                    foreach (EntityTreeNodeViewModel tvm in node.Nodes)
                    {
                        stack.Push(tvm);
                    }
                }
            }
            return result;
        }



        public static EntityTreeNodeViewModel FindInvisibleNode(this EntityTreeNodeViewModel startNode, Predicate<EntityTreeNodeViewModel> predicate, bool forceLoad)
        {
            Stack<EntityTreeNodeViewModel> stack = new Stack<EntityTreeNodeViewModel>();
            stack.Push(startNode);

            while (stack.Count > 0)
            {
                EntityTreeNodeViewModel node = stack.Pop();
                if (predicate(node))
                {
                    return node;
                }
                if (forceLoad)
                {
                    node.NodesInitialize();
                }
                if (node.NodesInitialized())
                {
                    // Same walk as FindNode, but following InvisibleNodes instead of Nodes.
                    foreach (EntityTreeNodeViewModel tvm in node.InvisibleNodes)
                    {
                        stack.Push(tvm);
                    }
                }
            }
            return null;
        }

        public static List<EntityTreeNodeViewModel> FindAllInvisibleNodes(this EntityTreeNodeViewModel startNode, Predicate<EntityTreeNodeViewModel> predicate, bool forceLoad)
        {
            List<EntityTreeNodeViewModel> result = new List<EntityTreeNodeViewModel>();

            Stack<EntityTreeNodeViewModel> stack = new Stack<EntityTreeNodeViewModel>();
            stack.Push(startNode);

            while (stack.Count > 0)
            {
                EntityTreeNodeViewModel node = stack.Pop();
                if (predicate(node))
                {
                    result.Add(node);
                }
                if (forceLoad)
                {
                    node.NodesInitialize();
                }
                if (node.NodesInitialized())
                {
                    foreach (EntityTreeNodeViewModel tvm in node.InvisibleNodes)
                    {
                        stack.Push(tvm);
                    }
                }
            }
            // An empty list, not null, when nothing matched.
            return result;
        }
    }
}
