/*
 * A modal dialog lists a table's hidden columns with a check box each and, after it closes,
 * reports which ones were ticked. ShowDialog(Table) copies the hidden columns into _hidden and
 * fills the list in the same order, so a checked index maps straight back to a column. Selected is
 * meaningful only after that call.
 */
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Galtetro.Model;

namespace Galtetro.UI.Controls
{
    /// <summary>
    /// Lists a table's hidden columns with a check box each; Selected holds the ones ticked to be
    /// shown again.
    /// </summary>
    public class ShowColumnsSelector : Form
    {
        private readonly CheckedListBox _list = new CheckedListBox { Dock = DockStyle.Fill, CheckOnClick = true };
        /// <summary>
        /// Item i of _list is the caption of _hidden[i], so the two must always be refilled
        /// together.
        /// </summary>
        private List<Column> _hidden = new List<Column>();

        public ShowColumnsSelector()
        {
            Text = "显示隐藏列";
            StartPosition = FormStartPosition.CenterParent;
            ShowInTaskbar = false;
            MinimizeBox = false;
            ClientSize = new Size(300, 360);
            var buttons = new FlowLayoutPanel { Dock = DockStyle.Bottom, Height = 36, FlowDirection = FlowDirection.RightToLeft };
            var cancel = new Button { Text = "取消", DialogResult = DialogResult.Cancel };
            var ok = new Button { Text = "确定", DialogResult = DialogResult.OK };
            // With RightToLeft flow the first button added sits at the right edge, so Cancel lands
            // to the right of OK.
            buttons.Controls.Add(cancel);
            buttons.Controls.Add(ok);
            Controls.Add(_list);
            Controls.Add(buttons);
            AcceptButton = ok;
            CancelButton = cancel;
        }

        public IEnumerable<Column> Selected
        {
            // Builds a new list on each read; before any ShowDialog(Table) call it is empty.
            get { return _list.CheckedIndices.Cast<int>().Select(i => _hidden[i]).ToList(); }
        }

        public DialogResult ShowDialog(Table table)
        {
            _hidden = table.Columns.Where(c => !c.Visible).ToList();
            _list.Items.Clear();
            foreach (var c in _hidden)
                _list.Items.Add(c.CaptionDisplay);
            return ShowDialog();
        }
    }
}
