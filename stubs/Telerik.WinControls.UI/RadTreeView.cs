// Stand-in for Telerik UI for WinForms' RadTreeView (Telerik.WinControls.UI), built on the Windows Forms
// TreeView: it keeps its nodes, binds them to a table by id/parent id, and raises the selection, expand,
// formatting and context-menu events the client handles.
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Windows.Forms;
using Telerik.WinControls;

namespace Telerik.WinControls.UI
{
    public class RadTreeView : TreeView, ISupportInitialize
    {
        public delegate void RadTreeViewEventHandler(object sender, RadTreeViewEventArgs e);
        public delegate void RadTreeViewCancelEventHandler(object sender, RadTreeViewCancelEventArgs e);
        public delegate void TreeViewEventHandler(object sender, RadTreeViewEventArgs e);

        public event RadTreeViewCancelEventHandler SelectedNodeChanging;
        public event RadTreeViewEventHandler SelectedNodeChanged;
        public event RadTreeViewEventHandler NodeRemoved;
        public event TreeViewEventHandler NodeExpandedChanged;
        public event TreeNodeFormattingEventHandler NodeFormatting;
        public event TreeViewContextMenuOpeningEventHandler ContextMenuOpening;

        private readonly RadTreeViewElement element = new RadTreeViewElement();
        private object dataSource;
        internal DataTable boundTable;

        public RadTreeView()
        {
            ImageList = new ImageList { ImageSize = new Size(16, 16) };
            HideSelection = false;
        }

        public string DisplayMember { get; set; }
        public string ParentMember { get; set; }
        public string ChildMember { get; set; }
        public string ValueMember { get; set; }
        public bool AllowAdd { get; set; }
        public bool AllowRemove { get; set; }
        public bool AllowDefaultContextMenu { get; set; } = true;
        public bool AllowDragDrop { get; set; }
        public int SpacingBetweenNodes { get; set; }
        public RadTreeViewElement TreeViewElement { get { return element; } }
        public RootRadElement RootElement { get; } = new RootRadElement();
        public RadElement GetChildAt(int index) { return element; }

        public new RadTreeNodeCollection Nodes { get { return new RadTreeNodeCollection(base.Nodes, this, null); } }

        public new RadTreeNode SelectedNode
        {
            get { return (RadTreeNode)base.SelectedNode; }
            set { base.SelectedNode = value; }
        }

        public new RadTreeNode GetNodeAt(int x, int y) { return base.GetNodeAt(x, y) as RadTreeNode; }

        /// <summary>
        /// A table (or a view of one): each row becomes a node under the row whose ChildMember equals
        /// its ParentMember; rows whose parent is not in the table are roots.
        /// </summary>
        public object DataSource
        {
            get { return dataSource; }
            set
            {
                dataSource = value;
                boundTable = value as DataTable ?? (value as DataView)?.Table;
                BeginUpdate();
                base.Nodes.Clear();
                if (boundTable != null)
                {
                    var ids = new HashSet<string>();
                    foreach (DataRow row in boundTable.Rows) ids.Add(Convert.ToString(row[ChildMember]));
                    foreach (DataRowView view in boundTable.DefaultView)
                        if (!ids.Contains(Convert.ToString(view[ParentMember])))
                            AddBound(base.Nodes, view);
                }
                EndUpdate();
            }
        }

        private void AddBound(TreeNodeCollection nodes, DataRowView view)
        {
            var node = new RadTreeNode(Convert.ToString(view[DisplayMember])) { DataBoundItem = view };
            node.Name = node.Text;
            if (ValueMember != null) node.Value = view[ValueMember];
            nodes.Add(node);
            FormatNode(node);
            string id = Convert.ToString(view[ChildMember]);
            foreach (DataRowView child in boundTable.DefaultView)
                if (Convert.ToString(child[ParentMember]) == id && child.Row != view.Row)
                    AddBound(node.BaseNodes, child);
        }

        /// <summary>Lets the client choose the node's image, then shows it.</summary>
        internal void FormatNode(RadTreeNode node)
        {
            if (NodeFormatting == null) return;
            var args = new TreeNodeFormattingEventArgs(node);
            NodeFormatting(this, args);
            Image image = args.NodeElement.ImageElement.Image;
            if (image != null)
            {
                string key = image.GetHashCode().ToString();
                if (!ImageList.Images.ContainsKey(key)) ImageList.Images.Add(key, image);
                node.ImageKey = node.SelectedImageKey = key;
            }
        }

        public RadTreeNode[] FindNodes(Predicate<RadTreeNode> match)
        {
            var found = new List<RadTreeNode>();
            Find(base.Nodes, match, found);
            return found.ToArray();
        }

        private static void Find(TreeNodeCollection nodes, Predicate<RadTreeNode> match, List<RadTreeNode> found)
        {
            foreach (RadTreeNode node in nodes)
            {
                if (match(node)) found.Add(node);
                Find(node.BaseNodes, match, found);
            }
        }

        internal void OnNodeRemoved(RadTreeNode node)
        {
            if (NodeRemoved != null) NodeRemoved(this, new RadTreeViewEventArgs(node));
        }

        protected override void OnBeforeSelect(TreeViewCancelEventArgs e)
        {
            base.OnBeforeSelect(e);
            if (SelectedNodeChanging != null && !e.Cancel && e.Node != null)
            {
                var args = new RadTreeViewCancelEventArgs((RadTreeNode)e.Node);
                SelectedNodeChanging(this, args);
                e.Cancel = args.Cancel;
            }
        }

        protected override void OnAfterSelect(TreeViewEventArgs e)
        {
            base.OnAfterSelect(e);
            if (SelectedNodeChanged != null && e.Node != null) SelectedNodeChanged(this, new RadTreeViewEventArgs((RadTreeNode)e.Node));
        }

        protected override void OnAfterExpand(TreeViewEventArgs e)
        {
            base.OnAfterExpand(e);
            if (NodeExpandedChanged != null) NodeExpandedChanged(this, new RadTreeViewEventArgs((RadTreeNode)e.Node));
        }

        protected override void OnAfterCollapse(TreeViewEventArgs e)
        {
            base.OnAfterCollapse(e);
            if (NodeExpandedChanged != null) NodeExpandedChanged(this, new RadTreeViewEventArgs((RadTreeNode)e.Node));
        }

        /// <summary>A right click selects the node and shows its menu, which the client may change first.</summary>
        protected override void OnMouseUp(MouseEventArgs e)
        {
            base.OnMouseUp(e);
            RadTreeNode node = GetNodeAt(e.X, e.Y);
            if (e.Button != MouseButtons.Right || node == null || !AllowDefaultContextMenu) return;
            SelectedNode = node;
            var menu = new RadContextMenu();
            var expand = new RadMenuItem(node.IsExpanded ? "Collapse" : "Expand") { Name = "ExpandCollapse" };
            expand.Click += delegate { node.Expanded = !node.Expanded; };
            menu.Items.Add(expand);
            var args = new TreeViewContextMenuOpeningEventArgs(node, menu, this);
            if (ContextMenuOpening != null) ContextMenuOpening(this, args);
            if (!args.Cancel) menu.Show(this, e.Location);
        }

        void ISupportInitialize.BeginInit() { }
        void ISupportInitialize.EndInit() { }
    }

    public class RadTreeNode : TreeNode
    {
        public RadTreeNode() { }
        public RadTreeNode(string text) : base(text) { }

        /// <summary>The row (a DataRowView) the node was built from, when the tree is bound.</summary>
        public object DataBoundItem { get; internal set; }
        public object Value { get; set; }
        public bool Selected
        {
            get { return TreeView != null && TreeView.SelectedNode == this; }
            set { if (value && TreeView != null) TreeView.SelectedNode = this; }
        }
        public bool Expanded
        {
            get { return IsExpanded; }
            set { if (value) Expand(); else Collapse(); }
        }
        internal TreeNodeCollection BaseNodes { get { return base.Nodes; } }
        public new RadTreeNodeCollection Nodes { get { return new RadTreeNodeCollection(base.Nodes, TreeView as RadTreeView, this); } }
        public new RadTreeNode Parent { get { return base.Parent as RadTreeNode; } }
        public RadTreeNode PrevSiblingNode { get { return PrevNode as RadTreeNode; } }
        public new RadTreeNode NextVisibleNode { get { return base.NextVisibleNode as RadTreeNode; } }
        public new RadTreeNode PrevVisibleNode { get { return base.PrevVisibleNode as RadTreeNode; } }

        /// <summary>A node of a bound tree that is removed before it was saved takes its new row with it.</summary>
        public new void Remove()
        {
            var tree = TreeView as RadTreeView;
            var view = DataBoundItem as DataRowView;
            if (view != null && view.Row.RowState == DataRowState.Detached) view.CancelEdit();
            base.Remove();
            if (tree != null) tree.OnNodeRemoved(this);
        }
    }

    public class RadTreeNodeCollection : IEnumerable<RadTreeNode>
    {
        private readonly TreeNodeCollection nodes;
        private readonly RadTreeView tree;
        private readonly RadTreeNode owner;

        internal RadTreeNodeCollection(TreeNodeCollection nodes, RadTreeView tree, RadTreeNode owner)
        {
            this.nodes = nodes;
            this.tree = tree;
            this.owner = owner;
        }

        public int Count { get { return nodes.Count; } }
        public RadTreeNode this[int index] { get { return (RadTreeNode)nodes[index]; } }

        /// <summary>
        /// In a bound tree a new node gets a new row of the table, not yet added to it, whose parent
        /// is the owner's row.
        /// </summary>
        public void Add(RadTreeNode node)
        {
            if (tree != null && tree.boundTable != null && node.DataBoundItem == null)
            {
                DataRowView view = tree.boundTable.DefaultView.AddNew();
                if (owner != null && owner.DataBoundItem is DataRowView)
                    view[tree.ParentMember] = ((DataRowView)owner.DataBoundItem)[tree.ChildMember];
                node.DataBoundItem = view;
            }
            nodes.Add(node);
            if (tree != null) tree.FormatNode(node);
        }

        public void Remove(RadTreeNode node) { node.Remove(); }
        public void Clear() { nodes.Clear(); }

        public IEnumerator<RadTreeNode> GetEnumerator()
        {
            foreach (RadTreeNode node in nodes) yield return node;
        }

        IEnumerator IEnumerable.GetEnumerator() { return GetEnumerator(); }
    }

    public class RadTreeViewElement : RadElement
    {
        public bool ShowExpandCollapse { get; set; }
        public int ItemHeight { get; set; }
        public bool ShowLines { get; set; }
        public bool ShowRootLines { get; set; }
        public Color LineColor { get; set; }
        public int TreeIndent { get; set; }
        public bool FullRowSelect { get; set; }
        public int NodeSpacing { get; set; }
        public ImageLayout ImageLayout { get; set; }
        public TreeViewDragDropService DragDropService { get; } = new TreeViewDragDropService();
    }

    /// <summary>Drag and drop of tree nodes onto elements; raised by drops the client starts.</summary>
    public class TreeViewDragDropService
    {
        public event EventHandler<RadDropEventArgs> PreviewDragDrop;
        public event EventHandler<RadDragOverEventArgs> PreviewDragOver;
    }

    public class TreeNodeElement : RadElement
    {
        public Primitives.ImagePrimitive ImageElement { get; } = new Primitives.ImagePrimitive();
    }

    public class RadTreeViewEventArgs : EventArgs
    {
        public RadTreeViewEventArgs(RadTreeNode node) { Node = node; }
        public RadTreeNode Node { get; private set; }
    }

    public class RadTreeViewCancelEventArgs : CancelEventArgs
    {
        public RadTreeViewCancelEventArgs(RadTreeNode node) { Node = node; }
        public RadTreeNode Node { get; private set; }
    }

    public class RadTreeViewDragEventArgs : RadTreeViewEventArgs
    {
        public RadTreeViewDragEventArgs(RadTreeNode node) : base(node) { }
    }

    public delegate void TreeNodeFormattingEventHandler(object sender, TreeNodeFormattingEventArgs e);

    public class TreeNodeFormattingEventArgs : EventArgs
    {
        public TreeNodeFormattingEventArgs(RadTreeNode node) { Node = node; }
        public RadTreeNode Node { get; private set; }
        public TreeNodeElement NodeElement { get; } = new TreeNodeElement();
    }

    public delegate void TreeViewContextMenuOpeningEventHandler(object sender, TreeViewContextMenuOpeningEventArgs e);

    public class TreeViewContextMenuOpeningEventArgs : CancelEventArgs
    {
        public TreeViewContextMenuOpeningEventArgs(RadTreeNode node, RadContextMenu menu, RadTreeView tree)
        {
            Node = node;
            Menu = menu;
            TreeView = tree;
        }
        public RadTreeNode Node { get; private set; }
        public RadContextMenu Menu { get; private set; }
        public RadTreeView TreeView { get; private set; }
    }
}
