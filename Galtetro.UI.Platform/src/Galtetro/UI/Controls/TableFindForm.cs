/*
 * A non-modal tool window gathers find and replace settings and hands each request to its
 * subscribers as a TableFindEventArgs. Each button calls Raise, which packs the text boxes, match
 * mode and case flag into new args, then invokes FindNextHandler or ReplaceHandler. If no handler
 * set Found, Raise tells the user the text was not found. ShowFind and ShowReplace reuse the same
 * window, changing only its title and whether the replace controls show.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace Galtetro.UI.Controls
{
    /// <summary>
    /// The table's find and replace window. It holds the search settings; the editor that
    /// handles FindNextHandler and ReplaceHandler moves the selection and changes the cells.
    /// </summary>
    public class TableFindForm : Form
    {
        private readonly TextBox _findWhat = new TextBox { Left = 84, Top = 12, Width = 220 };
        private readonly Label _replaceLabel = new Label { Text = "替换为：", Left = 12, Top = 44, AutoSize = true };
        private readonly TextBox _replaceWith = new TextBox { Left = 84, Top = 40, Width = 220 };
        private readonly ComboBox _mode = new ComboBox { Left = 84, Top = 72, Width = 120, DropDownStyle = ComboBoxStyle.DropDownList };
        private readonly CheckBox _caseSensitive = new CheckBox { Text = "区分大小写", Left = 216, Top = 72, AutoSize = true };
        /// <summary>
        /// These replace buttons are fields, unlike the find button, because ShowMode hides and
        /// shows them together with the replace label and box.
        /// </summary>
        private readonly Button _replace = new Button { Text = "替换", Left = 316, Top = 40, Width = 90 };
        private readonly Button _replaceAll = new Button { Text = "全部替换", Left = 316, Top = 70, Width = 90 };

        public TableFindForm()
        {
            FormBorderStyle = FormBorderStyle.FixedToolWindow;
            StartPosition = FormStartPosition.CenterParent;
            ShowInTaskbar = false;
            ClientSize = new Size(418, 108);
            // The items follow the order of MatchMode.
            _mode.Items.AddRange(new object[] { "包含", "等于", "开头是", "结尾是" });
            _mode.SelectedIndex = 0;
            var findNext = new Button { Text = "查找下一个", Left = 316, Top = 10, Width = 90 };
            findNext.Click += (s, e) => Raise(FindNextHandler, false);
            _replace.Click += (s, e) => Raise(ReplaceHandler, false);
            _replaceAll.Click += (s, e) => Raise(ReplaceHandler, true);
            Controls.AddRange(new Control[]
            {
                new Label { Text = "查找内容：", Left = 12, Top = 16, AutoSize = true }, _findWhat,
                _replaceLabel, _replaceWith,
                new Label { Text = "匹配方式：", Left = 12, Top = 76, AutoSize = true }, _mode, _caseSensitive,
                findNext, _replace, _replaceAll
            });
            AcceptButton = findNext;
        }

        public event EventHandler<TableFindEventArgs> FindNextHandler;

        public event EventHandler<TableFindEventArgs> ReplaceHandler;

        private void Raise(EventHandler<TableFindEventArgs> handler, bool all)
        {
            // An empty find text raises no event and shows no message.
            if (_findWhat.Text.Length == 0)
                return;
            // The cast of SelectedIndex to MatchMode holds only while the combo items keep
            // MatchMode's order: index 2, for example, gives StartWith.
            var args = new TableFindEventArgs
            {
                FindWhat = _findWhat.Text,
                ReplaceWith = _replaceWith.Text,
                Mode = (MatchMode)_mode.SelectedIndex,
                CaseSensitive = _caseSensitive.Checked,
                ReplaceAll = all
            };
            // With no handler attached, Found stays false, so the not-found message still appears.
            handler?.Invoke(this, args);
            // A handler must set Found for a successful replace too, including Replace All, or the
            // user is told nothing was found.
            if (!args.Found)
                MessageBox.Show(MessageBoxIcon.Information, "找不到“" + args.FindWhat + "”。");
        }

        public void ShowFind()
        {
            ShowMode("查找", false);
        }

        public void ShowReplace()
        {
            ShowMode("替换", true);
        }

        private void ShowMode(string title, bool replace)
        {
            Text = title;
            _replaceLabel.Visible = _replaceWith.Visible = _replace.Visible = _replaceAll.Visible = replace;
            // Showing with Form.ActiveForm as owner keeps this window above that form. When no
            // form is active, the owner is null and the window has none.
            if (!Visible)
                Show(Form.ActiveForm);
            // Activate and Focus run even when the window is already open, so calling ShowFind or
            // ShowReplace again brings it forward with the cursor in the find box.
            Activate();
            _findWhat.Focus();
        }
    }
}
