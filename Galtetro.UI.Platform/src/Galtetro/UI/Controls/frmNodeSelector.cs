/*
 * Builds a check-box tree of a project's directories and tables, lets the user check the nodes a
 * batch operation applies to, and after OK gathers the checked nodes into Selected. Each public
 * Show method sets the title and hint, then goes through ShowSelector, which rebuilds the tree
 * from Project on every call, pre-checks the nodes whose ids are in PreSelectNodes, and shows the
 * form modally. Project and PreSelectNodes are read at show time, so they must be set before
 * calling it.
 */
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Galtetro.DTO;
using Galtetro.Model;

namespace Galtetro.UI.Controls
{
    /// <summary>
    /// Picks the tables a batch operation applies to: the project's tree with a check box on each
    /// node (checking a directory checks everything under it). Selected holds the checked nodes.
    /// </summary>
    public class frmNodeSelector : Form
    {
        private readonly TreeView _tree = new TreeView { CheckBoxes = true, Dock = DockStyle.Fill };
        private readonly Label _hint = new Label { Dock = DockStyle.Top, Height = 36, Padding = new Padding(6) };

        public frmNodeSelector()
        {
            StartPosition = FormStartPosition.CenterParent;
            ShowInTaskbar = false;
            MinimizeBox = false;
            ClientSize = new Size(360, 480);
            var buttons = new FlowLayoutPanel { Dock = DockStyle.Bottom, Height = 36, FlowDirection = FlowDirection.RightToLeft };
            var cancel = new Button { Text = "取消", DialogResult = DialogResult.Cancel };
            var ok = new Button { Text = "确定", DialogResult = DialogResult.OK };
            buttons.Controls.Add(cancel);
            buttons.Controls.Add(ok);
            // The Fill tree is added first, so it is docked last and takes the space that the hint
            // and buttons leave.
            Controls.Add(_tree);
            Controls.Add(_hint);
            Controls.Add(buttons);
            // The buttons' DialogResult closes the dialog with that result, and Enter and Esc
            // press OK and Cancel.
            AcceptButton = ok;
            CancelButton = cancel;
            _tree.AfterCheck += (s, e) =>
            {
                // Only a click cascades; the checks set below raise AfterCheck with Unknown.
                if (e.Action != TreeViewAction.Unknown)
                    SetChecked(e.Node.Nodes, e.Node.Checked);
            };
        }

        public Project Project { get; set; }

        /// <summary>
        /// Ids of the nodes that start checked.
        /// </summary>
        public IEnumerable<Id64> PreSelectNodes { get; set; }

        public List<TreeNodeBase> Selected { get; } = new List<TreeNodeBase>();

        public DialogResult ShowBatchBrush()
        {
            return ShowSelector("样式刷", "勾选要套用当前表格样式的表格。");
        }

        public DialogResult ShowBatchColumnDuplicate()
        {
            return ShowSelector("批量复制列", "勾选要复制所选列的表格。");
        }

        public DialogResult ShowBatchColumnRemove()
        {
            return ShowSelector("批量删除列", "勾选要删除同名列的表格。");
        }

        public DialogResult ShowBatchColumnRename()
        {
            return ShowSelector("批量重命名列", "勾选要重命名同名列的表格。");
        }

        public DialogResult ShowGenerateBatchFormula()
        {
            return ShowSelector("智能填充跨表公式", "勾选公式要扩充到的表格。");
        }

        private DialogResult ShowSelector(string title, string hint)
        {
            Text = title;
            _hint.Text = hint;
            // A null PreSelectNodes leaves every node unchecked.
            var preSelected = new HashSet<Id64>(PreSelectNodes ?? Enumerable.Empty<Id64>());
            _tree.Nodes.Clear();
            // Without a Project the tree stays empty, so OK returns an empty Selected.
            if (Project != null)
                AddNodes(_tree.Nodes, Project.Root.Children, preSelected);
            _tree.ExpandAll();
            var result = ShowDialog();
            // Selected is cleared on every call, so after Cancel it is empty rather than holding
            // an earlier choice.
            Selected.Clear();
            if (result == DialogResult.OK)
                CollectChecked(_tree.Nodes);
            return result;
        }

        private static void AddNodes(TreeNodeCollection into, IEnumerable<TreeNodeBase> nodes, HashSet<Id64> preSelected)
        {
            foreach (var node in nodes)
            {
                var table = node as TreeTableNode;
                // A table with number 12 and name Cash shows as "12 Cash"; directories and charts
                // show only their name.
                var item = into.Add(table == null ? node.Name : table.Number + " " + node.Name);
                // The Tag keeps the model node so that CollectChecked can return it.
                item.Tag = node;
                item.Checked = preSelected.Contains(node.Id);
                var directory = node as TreeDirectoryNode;
                if (directory != null)
                    AddNodes(item.Nodes, directory.Children, preSelected);
            }
        }

        /// <summary>
        /// Checks are set recursively here, so the cascade reaches every depth without AfterCheck
        /// doing it again.
        /// </summary>
        private static void SetChecked(TreeNodeCollection nodes, bool value)
        {
            foreach (TreeNode n in nodes)
            {
                n.Checked = value;
                SetChecked(n.Nodes, value);
            }
        }

        /// <summary>
        /// Walks the tree parent first. A checked directory and the checked nodes under it are all
        /// added, so Selected can hold a directory together with its tables.
        /// </summary>
        private void CollectChecked(TreeNodeCollection nodes)
        {
            foreach (TreeNode n in nodes)
            {
                if (n.Checked)
                    Selected.Add((TreeNodeBase)n.Tag);
                CollectChecked(n.Nodes);
            }
        }
    }
}
