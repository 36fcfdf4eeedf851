using System;
using System.Drawing;
using System.Windows.Forms;

namespace Galtetro.UI.Controls
{
    /// <summary>
    /// A small prompt that asks for one value: a title, a prompt line, a text box, OK and Cancel.
    /// </summary>
    public static class InputForm
    {
        /// <summary>
        /// Asks for a text of at most <paramref name="maxLength"/> characters; null when cancelled.
        /// </summary>
        public static string Text(string title, string prompt, string defaultValue = "", int maxLength = 32767)
        {
            return Prompt(title, prompt, defaultValue, maxLength, null);
        }

        /// <summary>
        /// Asks for a number; null when cancelled. A text that is not a number keeps the dialog
        /// open, and so does one that <paramref name="validate"/> refuses.
        /// </summary>
        public static decimal? Numeric(string title, string prompt, decimal defaultValue, Func<string, bool> validate = null)
        {
            decimal value = 0;
            var text = Prompt(title, prompt, defaultValue.ToString(), 32767, s =>
            {
                if (!decimal.TryParse(s, out value))
                {
                    MessageBox.Show(MessageBoxIcon.Error, "不是有效的数值！", MessageBoxButtons.OK, "错误");
                    return false;
                }
                return validate == null || validate(s);
            });
            return text == null ? (decimal?)null : value;
        }

        private static string Prompt(string title, string prompt, string defaultValue, int maxLength, Func<string, bool> validate)
        {
            using (var f = new Form())
            {
                f.Text = title;
                f.FormBorderStyle = FormBorderStyle.FixedDialog;
                f.StartPosition = FormStartPosition.CenterParent;
                f.MinimizeBox = f.MaximizeBox = f.ShowInTaskbar = false;
                f.ClientSize = new Size(324, 104);
                var input = new TextBox { Left = 12, Top = 36, Width = 300, MaxLength = maxLength, Text = defaultValue };
                var ok = new Button { Text = "确定", Left = 156, Top = 68, Width = 75 };
                var cancel = new Button { Text = "取消", Left = 237, Top = 68, Width = 75, DialogResult = DialogResult.Cancel };
                // The dialog closes with OK only when the value passes the check.
                ok.Click += (s, e) =>
                {
                    if (validate == null || validate(input.Text))
                        f.DialogResult = DialogResult.OK;
                };
                f.Controls.Add(new Label { Text = prompt, Left = 12, Top = 12, AutoSize = true });
                f.Controls.Add(input);
                f.Controls.Add(ok);
                f.Controls.Add(cancel);
                f.AcceptButton = ok;
                f.CancelButton = cancel;
                return f.ShowDialog() == DialogResult.OK ? input.Text : null;
            }
        }
    }
}
