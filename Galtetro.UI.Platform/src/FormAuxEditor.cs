using System;
using System.Drawing;
using System.Windows.Forms;

namespace Galtetro.UI.Platform
{
    /// <summary>
    /// The window of AuxEditor: edits a cell comment, or a drop-down list (its items or a formula
    /// with references picked in the table) with its two flags. The values stay readable after
    /// the window has closed.
    /// </summary>
    public class FormAuxEditor : Form
    {
        private readonly CheckBox _chkFreeInput = new CheckBox { Text = "允许输入列表以外的值", AutoSize = true };
        private readonly CheckBox _chkMultiSelect = new CheckBox { Text = "允许多选", AutoSize = true };
        private string _oldValue;
        private string _oldComment;

        // 编辑内容的输入框。
        internal readonly TextBox Input = new TextBox { Multiline = true, ScrollBars = ScrollBars.Vertical };

        public FormAuxEditor()
        {
            ClientSize = new Size(360, 190);
            FormBorderStyle = FormBorderStyle.FixedToolWindow;
            StartPosition = FormStartPosition.CenterParent;
            MaximizeBox = MinimizeBox = ShowInTaskbar = false;
            Input.SetBounds(12, 12, 336, 100);
            Controls.Add(Input);
            _chkFreeInput.Location = new Point(12, 120);
            _chkMultiSelect.Location = new Point(200, 120);
            Controls.Add(_chkFreeInput);
            Controls.Add(_chkMultiSelect);
            var btnOK = new Button { Text = "确定", Location = new Point(192, ClientSize.Height - 34) };
            var btnCancel = new Button { Text = "取消", Location = new Point(273, ClientSize.Height - 34) };
            // The buttons close the window themselves, because a list is edited in a window that
            // is not modal.
            btnOK.Click += (s, e) => Finish(DialogResult.OK);
            btnCancel.Click += (s, e) => Finish(DialogResult.Cancel);
            Controls.Add(btnOK);
            Controls.Add(btnCancel);
            CancelButton = btnCancel;
        }

        // 编辑的是下拉列表（true）还是注释（false）。
        internal bool IsList { get; set; }

        // 下拉列表内容（列表项或公式）。
        public string Value { get; set; } = string.Empty;

        // 注释内容。
        public string CommentValue { get; set; } = string.Empty;

        // 允许输入列表以外的值。
        public bool AllowFreeInput { get; set; }

        // 允许多选。
        public bool AllowMultiSelect { get; set; }

        public bool QueryValueChanged
        {
            get { return Value != _oldValue; }
        }

        public bool QueryCommentValueChanged
        {
            get { return CommentValue != _oldComment; }
        }

        protected override void OnLoad(EventArgs e)
        {
            // The caller sets the values between New and Show; they are shown and kept as the
            // starting point here.
            _oldValue = Value ?? string.Empty;
            _oldComment = CommentValue ?? string.Empty;
            Text = IsList ? "下拉列表" : "编辑注释";
            _chkFreeInput.Visible = _chkMultiSelect.Visible = IsList;
            Input.Text = IsList ? _oldValue : _oldComment;
            Input.SelectionStart = Input.TextLength;
            _chkFreeInput.Checked = AllowFreeInput;
            _chkMultiSelect.Checked = AllowMultiSelect;
            base.OnLoad(e);
        }

        private void Finish(DialogResult result)
        {
            if (result == DialogResult.OK)
            {
                if (IsList)
                    Value = Input.Text.Trim();
                else
                    CommentValue = Input.Text;
                AllowFreeInput = _chkFreeInput.Checked;
                AllowMultiSelect = _chkMultiSelect.Checked;
            }
            // Setting the result ends a modal window; a list window has to be closed.
            DialogResult = result;
            if (!Modal)
                Close();
        }
    }
}
