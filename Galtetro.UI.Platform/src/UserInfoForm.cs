/*
 * Shows the login name as a fixed label and lets the display name be edited in a small fixed-size
 * dialog centred on its parent. OK writes the trimmed name into the passed User object and closes
 * with OK, but only if that name is not empty; Cancel or Escape closes with Cancel and leaves the
 * object unchanged.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using C1.Win.C1Ribbon;
using Galtetro.Model;

namespace Galtetro.UI.Platform
{
    /// <summary>
    /// Shows the user's login name and lets the display name be changed.
    /// </summary>
    public class UserInfoForm : C1RibbonForm
    {
        /// <summary>
        /// Changed in place by OK, so the caller reads the new name from the same object it passed
        /// in.
        /// </summary>
        private readonly User _user;
        private readonly TextBox _txtName = new TextBox { Location = new Point(90, 44), Width = 180 };

        public UserInfoForm(User user)
        {
            _user = user;
            Text = "用户资料";
            ClientSize = new Size(290, 120);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            StartPosition = FormStartPosition.CenterParent;
            MaximizeBox = MinimizeBox = false;
            Controls.Add(new Label { Text = "登录名", Location = new Point(12, 15), AutoSize = true });
            Controls.Add(new Label { Text = user.UserName, Location = new Point(90, 15), AutoSize = true });
            Controls.Add(new Label { Text = "姓名", Location = new Point(12, 47), AutoSize = true });
            _txtName.Text = user.Name;
            Controls.Add(_txtName);
            var btnOK = new Button { Text = "确定", Location = new Point(114, 84) };
            var btnCancel = new Button { Text = "取消", Location = new Point(195, 84), DialogResult = DialogResult.Cancel };
            btnOK.Click += BtnOK_Click;
            Controls.Add(btnOK);
            Controls.Add(btnCancel);
            AcceptButton = btnOK;
            CancelButton = btnCancel;
        }

        private void BtnOK_Click(object sender, EventArgs e)
        {
            // A name of only spaces counts as empty. OK has no DialogResult of its own, so
            // returning here without setting one keeps the dialog open for another try.
            if (_txtName.Text.Trim().Length == 0)
            {
                MessageBox.Show(this, "姓名不能为空。", Text);
                return;
            }
            _user.Name = _txtName.Text.Trim();
            DialogResult = DialogResult.OK;
        }
    }
}
