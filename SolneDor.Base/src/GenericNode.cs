using System;
using System.Collections.Generic;

namespace SolneDor.Base
{
    /// <summary>
    /// Creating a hierarchical tree data with generic types.
    /// </summary>
    /// <seealso cref="T:System.IComparable"/>
    /// <typeparam name="T">Generic type for hierachical structure.</typeparam>
    public class GenericNode<T> where T : IComparable
    {
        /// <summary>
        /// Null or new Node made to tree list
        /// </summary>
        /// <paramref="parent"/> 
        public GenericNode(T value, GenericNode<T> parent)
        {
            // A node attaches itself to its parent at construction; Parent is readonly, so a node
            // can never be moved to another parent.
            _childrenProperty = new List<GenericNode<T>>();

            Value = value;

            if(parent != null)
            {
                Parent = parent;
                Parent.AddChild(this);
            }
        }

        private void AddChild(GenericNode<T> child)
        {
            // Reference equality unless T's node type overrides Equals, so the same node is never
            // listed twice.
            if (!_childrenProperty.Contains(child))
            {
                _childrenProperty.Add(child);
            }
        }

        /// <summary>
        /// Returns true if the node has no parent.
        /// </summary>
        /// <value>
        /// <c>true</c> if this instance is the root node, otherwise, <c>false</c>.
        /// </value>
        public bool IsRoot => Parent == null;

        /// <summary>
        /// Creates an IEnumerable of Nodes that are children
        /// from the current node.
        /// </summary>
        public IEnumerable<GenericNode<T>> Children
        {
            // Yields lazily from the live list; adding a child to this node while enumerating
            // throws.
            get
            {
                foreach (GenericNode<T> child in _childrenProperty)
                {
                    yield return child;
                }
            }
        }

        /// <summary>
        /// Creates an IEnumerable of Nodes that are children
        /// from the current node and from all the other
        /// subsequent levels.
        /// </summary>
        public IEnumerable<GenericNode<T>> AllChildren
        {
            // Depth-first pre-order: each child comes before its own descendants, e.g. A with
            // children B(C) and D yields B, C, D.
            get
            {
                foreach (GenericNode<T> child in Children)
                {
                    yield return child;

                    foreach (var node in child.AllChildren)
                    {
                        yield return node;
                    }
                }
            }
        }

        /// <summary>
        /// Creates an IEnumerable of T values from
        /// all the children of the current node.
        /// </summary>
        public IEnumerable<T> ChildrenValues
        {
            get
            {
                foreach (GenericNode<T> node in Children)
                {
                    yield return node.Value;
                }
            }
        }

        /// <summary>
        /// Creates an IEnumerable of T values from
        /// all the children of the current node
        /// and from all the childrens at
        /// subsequent levels.
        /// </summary>
        public IEnumerable<T> AllChildrenValues
        {
            get
            {
                foreach (GenericNode<T> node in AllChildren)
                {
                    yield return node.Value;
                }
            }
        }

        /// <summary>
        /// Returns true if the node's parent
        /// or any other parent at subsequents
        /// levels has a value of T.
        /// </summary>
        /// <paramref="value"/>
        /// <returns>
        ///   <c>true</c> if the specified value is child of; otherwise, <c>false</c>.
        /// </returns>
        public bool IsChildOf(T value)
        {
            var parent = Parent;

            // Walks ancestors only, never the node itself, so a root always returns false.
            while (parent != null)
            {
                var parentValue = parent.Value;
                // Throws if an ancestor's Value is null, since Equals is called on it.
                if (parentValue.Equals(value)) return true;
                parent = parent.Parent;
            }

            return false;
        }

        /// <summary>
        /// Returns a <see cref="System.String" /> that represents this instance.
        /// </summary>
        /// <returns>
        /// A <see cref="System.String" /> that represents this instance.
        /// </returns>
        public override string ToString()
        {
            if (IsRoot)
            {
                return string.Format("{0} value = [{1}], root of tree", GetType(), Value);
            }
            else
            {
                return string.Format("{0} value = [{1}], son of [{2}]",
                GetType(), Value, Parent.Value);
            }
        }

        /// <summary>
        /// Generic node data
        /// </summary>
        /// <value>
        /// Value of any kind
        /// </value>
        public readonly T Value;

        /// <summary>
        /// The assigned Parent Node
        /// </summary>
        /// <value>
        ///   <c>GenericNode&lt;T&gt;</c>
        /// </value>
        public readonly GenericNode<T> Parent;

        readonly List<GenericNode<T>> _childrenProperty;
    }
}
