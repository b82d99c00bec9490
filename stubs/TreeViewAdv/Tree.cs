// Stand-in for the TreeViewAdv tree control (assembly Aga.Controls), which no package registry
// serves: a model of nodes shown in a plain check-box TreeView, with only the members this program
// calls. One node is selected at a time.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows.Forms;

namespace Aga.Controls.Tree
{
    public class Node
    {
        private readonly Collection<Node> _nodes = new Collection<Node>();
        private CheckState _checkState;

        /// <summary>The tree node that shows this node, once a TreeViewAdv shows it.</summary>
        internal TreeNode TreeNode;

        public Node(string text)
        {
            Text = text;
        }

        public string Text { get; set; }

        /// <summary>A change shows at once in the tree that shows the node.</summary>
        public CheckState CheckState
        {
            get { return _checkState; }
            set
            {
                _checkState = value;
                if (TreeNode != null && TreeNode.Checked != (value == CheckState.Checked))
                    TreeNode.Checked = value == CheckState.Checked;
            }
        }

        public Collection<Node> Nodes
        {
            get { return _nodes; }
        }
    }

    public class TreeModel
    {
        private readonly Collection<Node> _nodes = new Collection<Node>();

        public Collection<Node> Nodes
        {
            get { return _nodes; }
        }
    }

    public class TreeNodeAdv
    {
        public TreeNodeAdv(Node node)
        {
            Tag = node;
        }

        public object Tag { get; private set; }
    }

    public class TreeViewAdv : Control
    {
        private readonly TreeView _tree = new TreeView();
        private TreeModel _model;
        private bool _refreshing;

        public event EventHandler SelectionChanged;

        public TreeViewAdv()
        {
            _tree.Dock = DockStyle.Fill;
            _tree.CheckBoxes = true;
            _tree.HideSelection = false;
            _tree.AfterCheck += delegate(object sender, TreeViewEventArgs e)
            {
                if (!_refreshing)
                    ((Node)((TreeNodeAdv)e.Node.Tag).Tag).CheckState = e.Node.Checked ? CheckState.Checked : CheckState.Unchecked;
            };
            _tree.AfterSelect += delegate
            {
                if (!_refreshing && SelectionChanged != null)
                    SelectionChanged(this, EventArgs.Empty);
            };
            _tree.NodeMouseClick += delegate(object sender, TreeNodeMouseClickEventArgs e)
            {
                if (e.Button == MouseButtons.Right)
                    _tree.SelectedNode = e.Node;
            };
            Controls.Add(_tree);
        }

        public TreeModel Model
        {
            get { return _model; }
            set { _model = value; Refresh(); }
        }

        public TreeNodeAdv SelectedNode
        {
            get { return _tree.SelectedNode == null ? null : (TreeNodeAdv)_tree.SelectedNode.Tag; }
        }

        public IList<TreeNodeAdv> SelectedNodes
        {
            get { return SelectedNode == null ? new TreeNodeAdv[0] : new[] { SelectedNode }; }
        }

        protected override void OnContextMenuStripChanged(EventArgs e)
        {
            _tree.ContextMenuStrip = ContextMenuStrip;
            base.OnContextMenuStripChanged(e);
        }

        /// <summary>Shows the model's nodes and check states again, keeping the selected node.</summary>
        public override void Refresh()
        {
            Node selected = SelectedNode == null ? null : (Node)SelectedNode.Tag;
            _refreshing = true;
            _tree.BeginUpdate();
            _tree.Nodes.Clear();
            if (_model != null)
                Fill(_tree.Nodes, _model.Nodes, selected);
            _tree.ExpandAll();
            _tree.EndUpdate();
            _refreshing = false;
            base.Refresh();
        }

        private void Fill(TreeNodeCollection target, IEnumerable<Node> nodes, Node selected)
        {
            foreach (Node node in nodes)
            {
                TreeNode treeNode = target.Add(node.Text);
                treeNode.Tag = new TreeNodeAdv(node);
                treeNode.Checked = node.CheckState == CheckState.Checked;
                node.TreeNode = treeNode;
                if (node == selected)
                    _tree.SelectedNode = treeNode;
                Fill(treeNode.Nodes, node.Nodes, selected);
            }
        }
    }
}
