using System.Drawing;
using System.Windows.Forms;

namespace Galtetro.UI.Platform
{
    /// <summary>
    /// The status bar's summary of the selected cells (sum, count, average, filter result): text
    /// pieces, gaps and small buttons that copy a value to the clipboard.
    /// </summary>
    public class SelectionStatsPanel : FlowLayoutPanel
    {
        public SelectionStatsPanel()
        {
            AutoSize = true;
            WrapContents = false;
            Margin = Padding.Empty;
        }

        /// <summary>
        /// Starts a new content; clear drops the pieces shown so far.
        /// </summary>
        public void BeginUpdateContent(bool clear)
        {
            SuspendLayout();
            if (clear)
                Controls.Clear();
        }

        public void EndUpdateContent()
        {
            ResumeLayout();
        }

        public void AppendString(string text)
        {
            Controls.Add(new Label { Text = text, AutoSize = true, Margin = Padding.Empty, Anchor = AnchorStyles.Left });
        }

        public void AppendSpace(int width)
        {
            Controls.Add(new Panel { Width = width, Height = 1, Margin = Padding.Empty });
        }

        /// <summary>
        /// A button showing the image that copies value to the clipboard, followed by width pixels
        /// of space.
        /// </summary>
        public void AppendImage(Bitmap image, string value, int width)
        {
            var button = new PictureBox
            {
                Image = image,
                SizeMode = PictureBoxSizeMode.AutoSize,
                Cursor = Cursors.Hand,
                Margin = new Padding(0, 0, width, 0)
            };
            button.Click += (s, e) => Clipboard.SetText(value ?? string.Empty);
            Controls.Add(button);
        }
    }
}
