using System;
using System.Drawing;
using System.Windows.Forms;
using C1.Win.C1Ribbon;

namespace Galtetro.UI.Platform
{
    /// <summary>
    /// Asks for the old password and the new one twice. Passwords are kept by the sign-in
    /// server, which is not rebuilt here, so a checked change is refused with that reason.
    /// </summary>
    public class UserPasswordForm : C1RibbonForm
    {
        private readonly TextBox _txtOld = new TextBox { UseSystemPasswordChar = true, Width = 160 };
        private readonly TextBox _txtNew = new TextBox { UseSystemPasswordChar = true, Width = 160 };
        private readonly TextBox _txtConfirm = new TextBox { UseSystemPasswordChar = true, Width = 160 };

        public UserPasswordForm()
        {
            Text = "修改密码";
            ClientSize = new Size(290, 150);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            StartPosition = FormStartPosition.CenterParent;
            MaximizeBox = MinimizeBox = false;
            AddRow("原密码", _txtOld, 12);
            AddRow("新密码", _txtNew, 42);
            AddRow("确认新密码", _txtConfirm, 72);
            var btnOK = new Button { Text = "确定", Location = new Point(114, 112) };
            var btnCancel = new Button { Text = "取消", Location = new Point(195, 112), DialogResult = DialogResult.Cancel };
            btnOK.Click += BtnOK_Click;
            Controls.Add(btnOK);
            Controls.Add(btnCancel);
            AcceptButton = btnOK;
            CancelButton = btnCancel;
        }

        private void AddRow(string caption, TextBox box, int top)
        {
            Controls.Add(new Label { Text = caption, Location = new Point(12, top + 3), AutoSize = true });
            box.Location = new Point(110, top);
            Controls.Add(box);
        }

        /// <summary>
        /// The reason the change cannot go through, or null when the input is complete.
        /// </summary>
        internal string CheckInput()
        {
            if (_txtOld.Text.Length == 0 || _txtNew.Text.Length == 0)
                return "请输入原密码和新密码。";
            if (_txtNew.Text != _txtConfirm.Text)
                return "两次输入的新密码不一致。";
            return null;
        }

        private void BtnOK_Click(object sender, EventArgs e)
        {
            MessageBox.Show(this, CheckInput() ?? "登录服务不可用，密码未修改。", Text);
        }
    }
}
