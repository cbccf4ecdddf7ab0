// Stands in for the maker's WinForms control kit (Obnevio.UI): FilteredTokenTreeView, the tree of
// the tokens to insert, with a filter box. Groups whose tokens load late are resolved through
// ResolveDelayLoadedToken when opened; clicking a token raises TokenClicked.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using static Obnevio.UI.ControlWithTokens;

namespace Obnevio.UI
{
    public class FilteredTokenTreeView : UserControl
    {
        private readonly TextBox filter = new TextBox { Dock = DockStyle.Top };
        private readonly TreeView tree = new TreeView { Dock = DockStyle.Fill, HideSelection = false };
        private List<TokenListMenuItem> tokens = new List<TokenListMenuItem>();

        public FilteredTokenTreeView()
        {
            Controls.Add(tree);
            Controls.Add(filter);
            filter.TextChanged += (s, e) => Fill();
            tree.BeforeExpand += OnBeforeExpand;
            tree.NodeMouseDoubleClick += (s, e) => Click(e.Node);
            tree.KeyDown += (s, e) =>
            {
                if (e.KeyCode == Keys.Enter && tree.SelectedNode != null)
                {
                    Click(tree.SelectedNode);
                }
            };
        }

        public event EventHandler<RequestEventArgs<Image, string>> GetImage;

        public event EventHandler<RequestEventArgs<string>> GetRootNodeText;

        public event EventHandler<EventArgs<TokenListMenuItem>> TokenClicked;

        public event EventHandler<ResolveDelayLoadedTokenEventArgs> ResolveDelayLoadedToken;

        public bool RightToLeftLayout { get; set; }

        /// <summary>
        /// The control that gets the focus after a token was clicked.
        /// </summary>
        public Control PostClickFocusTarget { get; set; }

        public TreeView Tree
        {
            get { return tree; }
        }

        public void SetTokens(List<TokenListMenuItem> tokens)
        {
            this.tokens = new List<TokenListMenuItem>(tokens ?? new List<TokenListMenuItem>());
            Fill();
        }

        /// <summary>
        /// Opens the group of that name and shows it.
        /// </summary>
        public void EnsureVisible(string category)
        {
            foreach (TreeNode node in tree.Nodes.Cast<TreeNode>().SelectMany(n => n.Nodes.Cast<TreeNode>()))
            {
                if (string.Equals(node.Text, category, StringComparison.CurrentCultureIgnoreCase))
                {
                    node.Expand();
                    node.EnsureVisible();
                }
            }
        }

        private void Fill()
        {
            var rootText = new RequestEventArgs<string> { Value = "Tokens" };
            GetRootNodeText?.Invoke(this, rootText);
            tree.BeginUpdate();
            tree.Nodes.Clear();
            TreeNode root = tree.Nodes.Add(rootText.Value);
            foreach (TokenListMenuItem token in tokens.Where(t => t.IsGroup || t.Display.IndexOf(filter.Text, StringComparison.CurrentCultureIgnoreCase) >= 0))
            {
                TreeNode node = root.Nodes.Add(token.Display);
                node.Tag = token;
                var image = new RequestEventArgs<Image, string>(token.TokenName);
                GetImage?.Invoke(this, image);
                node.ToolTipText = token.TokenName;
                if (token.IsGroup)
                {
                    // A placeholder child makes the group expandable until its tokens are loaded.
                    node.Nodes.Add(string.Empty);
                }
            }
            root.Expand();
            tree.EndUpdate();
        }

        private void OnBeforeExpand(object sender, TreeViewCancelEventArgs e)
        {
            var group = e.Node.Tag as TokenListMenuItem;
            if (group == null || !group.IsGroup || e.Node.Nodes.Count != 1 || e.Node.Nodes[0].Tag != null)
            {
                return;
            }
            var request = new ResolveDelayLoadedTokenEventArgs(group) { Handled = true };
            ResolveDelayLoadedToken?.Invoke(this, request);
            e.Node.Nodes.Clear();
            if (request.Value != null)
            {
                foreach (TokenListMenuItem token in request.Value)
                {
                    e.Node.Nodes.Add(new TreeNode(token.Display) { Tag = token });
                }
            }
        }

        private void Click(TreeNode node)
        {
            var token = node == null ? null : node.Tag as TokenListMenuItem;
            if (token != null && !token.IsGroup && token.Enabled)
            {
                TokenClicked?.Invoke(this, new EventArgs<TokenListMenuItem>(token));
                PostClickFocusTarget?.Focus();
            }
        }
    }
}
