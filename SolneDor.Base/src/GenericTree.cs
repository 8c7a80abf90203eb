/*
 * A tree of distinct struct values indexed by a dictionary from each value to its node, so lookups
 * by value are direct. SetRoot must come first: it replaces the root and clears the index, and
 * AddValue then attaches a new value under a parent already present. Convert copies the shape into
 * a tree of another value type, and the query methods answer parent, subtree and ancestry
 * questions by value.
 */
using System;
using System.Collections.Generic;

namespace SolneDor.Base
{
    public class GenericTree<T> where T : struct, IComparable
    {
        private static readonly ILogger Log = LoggerFactory.GetLogger(typeof(GenericTree<T>));

        private GenericNode<T> _root;

        private readonly Dictionary<T, GenericNode<T>> _valueNode;

        public GenericTree()
        {
            _valueNode = new Dictionary<T, GenericNode<T>>();
        }

        /// <summary>
        /// Needs a root, or _root.Value throws. Walks depth-first so each parent exists before its
        /// children are added. A converter mapping two values to one result loses the second node,
        /// as AddValue skips the duplicate, and its children then hang under the node already
        /// holding that result.
        /// </summary>
        public GenericTree<U> Convert<U>(Func<T, U> converter) where U : struct, IComparable
        {
            GenericTree<U> convertedTree = new GenericTree<U>();
            convertedTree.SetRoot(converter.Invoke(_root.Value));
            foreach (GenericNode<T> child in _root.Children)
            {
                AddConvertedChildrenRecursive(ref convertedTree, converter, convertedTree._root.Value, child);
            }
            return convertedTree;
        }

        public void AddConvertedChildrenRecursive<U>(ref GenericTree<U> tree, Func<T, U> converter, U parent, GenericNode<T> node)  where U : struct, IComparable
        {
            U convertedNode = converter.Invoke(node.Value);
            tree.AddValue(convertedNode, parent);
            foreach(GenericNode<T> child in node.Children)
            {
                AddConvertedChildrenRecursive(ref tree, converter, convertedNode, child);
            }
        }

        public void SetRoot(T value)
        {
            _root = new GenericNode<T>(value, null);
            _valueNode.Clear();
            _valueNode[value] = _root;
        }

        /// <summary>
        /// A missing parent or a duplicate value is logged and ignored, so each value appears at
        /// most once.
        /// </summary>
        public void AddValue(T value, T parent)
        {
            if (!_valueNode.ContainsKey(parent))
            {
                Log.Info("AddValue", "Tree does not contain requested parent node [ " + parent + " ]");
                return;
            }
            if(_valueNode.ContainsKey(value))
            {
                Log.Info("AddValue", "Tree does already contain value [ " + value + " ]");
                return;
            }
            _valueNode.Add(value, new GenericNode<T>(value, _valueNode[parent]));
        }

        /// <summary>
        /// Null both for an unknown value and for the root, which has no parent.
        /// </summary>
        public T? GetParent(T value)
        {
            if (! _valueNode.TryGetValue(value, out var node))
            {
                return null;
            }

            return node?.Parent?.Value;
        }

        /// <summary>
        /// Throws for an unknown value; otherwise the value itself comes first, followed by all its
        /// descendants.
        /// </summary>
        public ICollection<T> GetSubTree(T value)
        {
            if (!_valueNode.ContainsKey(value))
            {
                throw new InvalidOperationException("Tree does not contain requested value [ " + value + " ]");
            }
            List<T> result = new List<T>{ value };
            result.AddRange(_valueNode[value].AllChildrenValues);
            return result;
        }

        /// <summary>
        /// False when either value is unknown; otherwise the child's node decides whether value
        /// lies above it.
        /// </summary>
        public bool IsSubValue(T value, T child)
        {
            if(!_valueNode.ContainsKey(value))
            {
                return false;
            }
            if (!_valueNode.ContainsKey(child))
            {
                return false;
            }
            return _valueNode[child].IsChildOf(value);
        }
    }
}
