/*
 * Shows a TreeListOperand's nodes in a TreeView and reports the user's choice to the editor
 * through Pick. Populate rebuilds the nodes from Op.Roots, expanding every level, so Op must be
 * set first. With check boxes, each tick change sends the texts of all ticked nodes, in tree order
 * and joined by commas. Without check boxes, a click on a leaf sends that leaf's text. Contains
 * compares text against the texts of all nodes at any depth.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using Galtetro.Model;

namespace Galtetro.UI.Platform
{
    /// <summary>
    /// The tree of a TreeList formula (TreeListOperand) in a ListDropDown: a click on a node picks
    /// it, or, with check boxes, the ticked nodes make the text, joined by commas.
    /// </summary>
    public class DropDownTreeList
    {
        private readonly DropDownEditor _editor;
        private readonly TreeView _tree;
        /// <summary>
        /// Set only while Populate runs, so that rebuilding the nodes sends no picks through
        /// AfterCheck.
        /// </summary>
        private bool _isPopulating;

        public DropDownTreeList(DropDownEditor editor, bool isChecked)
        {
            _editor = editor;
            _tree = new TreeView { CheckBoxes = isChecked, BorderStyle = BorderStyle.None, HideSelection = false };
            if (isChecked)
            {
                _tree.AfterCheck += (s, e) =>
                {
                    if (!_isPopulating) _editor.Pick(string.Join(",", CheckedTexts(_tree.Nodes)), false);
                };
            }
            else
            {
                _tree.NodeMouseClick += (s, e) =>
                {
                    // Only leaves can be picked; a click on a node that has children picks
                    // nothing.
                    if (e.Node.Nodes.Count == 0) _editor.Pick(e.Node.Text, true);
                };
            }
        }

        public Control View
        {
            get { return _tree; }
        }

        public TreeListOperand Op { get; set; }

        public void Populate()
        {
            _isPopulating = true;
            _tree.BeginUpdate();
            try
            {
                _tree.Nodes.Clear();
                // With no Op or no Roots the tree is left empty, and Contains then finds nothing.
                if (Op?.Roots != null) Add(_tree.Nodes, Op.Roots);
                _tree.ExpandAll();
            }
            finally
            {
                _tree.EndUpdate();
                _isPopulating = false;
            }
        }

        /// <summary>
        /// True when the text is a node of the tree (with check boxes: each of its values is).
        /// </summary>
        public bool Contains(string text)
        {
            var texts = new HashSet<string>(All(_tree.Nodes).Select(n => n.Text));
            // With check boxes, a text such as "a,b" is split and each part must be the text of
            // some node.
            return _tree.CheckBoxes ? DropDownSimpleList.Split(text).All(texts.Contains) : texts.Contains(text);
        }

        private static void Add(TreeNodeCollection nodes, IEnumerable<TreeListNode> items)
        {
            foreach (var item in items)
            {
                // The node's text is the item's Text, falling back to its Value as a string and
                // then to empty.
                var node = nodes.Add(item.Text ?? item.Value?.ToStringOp().Value ?? string.Empty);
                if (item.Children != null) Add(node.Nodes, item.Children);
            }
        }

        private static IEnumerable<TreeNode> All(TreeNodeCollection nodes)
        {
            foreach (TreeNode node in nodes)
            {
                yield return node;
                // Walks depth-first, each parent before its children, which sets the order of the
                // comma-joined checked texts.
                foreach (var child in All(node.Nodes)) yield return child;
            }
        }

        private static IEnumerable<string> CheckedTexts(TreeNodeCollection nodes)
        {
            return All(nodes).Where(n => n.Checked).Select(n => n.Text);
        }
    }
}
