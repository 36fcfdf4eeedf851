using System.Windows.Forms;

namespace Galtetro.UI.Controls
{
    /// <summary>
    /// The program's message box.
    /// </summary>
    public static class MessageBox
    {
        /// <summary>
        /// Shows the message and returns the button chosen; <paramref name="topMost"/> keeps the
        /// box above every other window.
        /// </summary>
        public static DialogResult Show(MessageBoxIcon icon, string message, MessageBoxButtons button = MessageBoxButtons.OK, string caption = "", bool topMost = false)
        {
            if (!topMost)
            {
                return System.Windows.Forms.MessageBox.Show(message, caption, button, icon);
            }
            using (var owner = new Form { TopMost = true })
            {
                return System.Windows.Forms.MessageBox.Show(owner, message, caption, button, icon);
            }
        }
    }
}
