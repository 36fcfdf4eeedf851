using System;
using System.Drawing;
using System.Windows.Forms;

namespace Galtetro.UI.Platform
{
    /// <summary>
    /// A small window for writing one formula while cells are clicked in the table: the clicked
    /// references go to the caret. OK and Cancel hide it (it is kept for the next use) and raise
    /// Closed with DialogResult set.
    /// </summary>
    public class FormulaTextForm : Form
    {
        protected readonly TextBox FormulaBox = new TextBox { Multiline = true, ScrollBars = ScrollBars.Vertical, Dock = DockStyle.Fill };
        protected readonly FlowLayoutPanel Buttons = new FlowLayoutPanel { Dock = DockStyle.Bottom, FlowDirection = FlowDirection.RightToLeft, Height = 36 };

        public FormulaTextForm()
        {
            Size = new Size(520, 220);
            StartPosition = FormStartPosition.CenterScreen;
            ShowInTaskbar = false;
            TopMost = true;
            MinimizeBox = false;
            MaximizeBox = false;
            var ok = new Button { Text = "确定" };
            ok.Click += (s, e) => Finish(DialogResult.OK);
            var cancel = new Button { Text = "取消" };
            cancel.Click += (s, e) => Finish(DialogResult.Cancel);
            Buttons.Controls.Add(cancel);
            Buttons.Controls.Add(ok);
            Controls.Add(FormulaBox);
            Controls.Add(Buttons);
        }

        /// <summary>
        /// True from showing until OK, Cancel or closing.
        /// </summary>
        public bool IsEditing { get; private set; }

        public void InsertRefTextAndFocus(string text)
        {
            FormulaEditor.InsertRef(FormulaBox, text);
            Activate();
            FormulaBox.Focus();
        }

        public void RemoveRefAtPos()
        {
            FormulaEditor.RemoveRef(FormulaBox);
        }

        /// <summary>
        /// True when a column clicked now is referenced as a whole column ([A,*]).
        /// </summary>
        public bool UseWildcard()
        {
            return FormulaEditor.NeedStar(FormulaBox.Text, FormulaBox.SelectionStart);
        }

        protected override void OnShown(EventArgs e)
        {
            base.OnShown(e);
            FormulaBox.Focus();
            FormulaBox.SelectionStart = FormulaBox.TextLength;
        }

        protected override void OnVisibleChanged(EventArgs e)
        {
            if (Visible)
            {
                IsEditing = true;
                DialogResult = DialogResult.None;
            }
            base.OnVisibleChanged(e);
        }

        protected override void OnFormClosing(FormClosingEventArgs e)
        {
            base.OnFormClosing(e);
            if (e.CloseReason != CloseReason.UserClosing || e.Cancel) return;
            e.Cancel = true;
            Finish(DialogResult.Cancel);
        }

        private void Finish(DialogResult result)
        {
            if (!IsEditing) return;
            IsEditing = false;
            DialogResult = result;
            Hide();
            OnClosed(EventArgs.Empty);
        }
    }
}
