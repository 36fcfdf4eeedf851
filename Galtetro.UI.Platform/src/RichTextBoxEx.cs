using System.Windows.Forms;

namespace Galtetro.UI.Platform
{
    /// <summary>
    /// 富文本框,可以读取和恢复垂直滚动位置
    /// </summary>
    public class RichTextBoxEx : RichTextBox
    {
        /// <summary>
        /// The vertical scroll position, as the index of the first line shown at the top. Setting
        /// it scrolls that line back to the top and keeps the selection as it was.
        /// </summary>
        public int VScrollPos
        {
            get { return GetLineFromCharIndex(GetCharIndexFromPosition(new System.Drawing.Point(1, 1))); }
            set
            {
                if (value == VScrollPos)
                    return;
                int start = SelectionStart, length = SelectionLength;
                // Scrolling to the end first makes the scroll back up stop with the line at the top.
                Select(TextLength, 0);
                ScrollToCaret();
                Select(GetFirstCharIndexFromLine(value) < 0 ? TextLength : GetFirstCharIndexFromLine(value), 0);
                ScrollToCaret();
                Select(start, length);
            }
        }
    }
}
