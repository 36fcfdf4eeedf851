/*
 * Draws a heading for a settings group: an optional icon at the left, the group text after it, and
 * a horizontal line through the vertical middle, all over a background taken from the parent. All
 * drawing comes from the public fields inside the paint overrides. The line is painted first, so
 * the icon and text cover it.
 */
using System.Drawing;
using System.Windows.Forms;

namespace Galtetro.UI.Platform
{
    /// <summary>
    /// 设置窗口左侧分组栏
    /// </summary>
    public class SettingFormGroupBar : Panel
    {
        /// <summary>
        /// 标题图标
        /// </summary>
        public Image GroupImage;

        /// <summary>
        /// 标题文本
        /// </summary>
        public string GroupText;

        /// <summary>
        /// 底部线条颜色
        /// </summary>
        public Color GroupLineColor;

        /// <summary>
        /// 底部线条距离左侧的位置
        /// </summary>
        public int GroupLineStartPositon = 50;

        /// <summary>
        /// 底部线条的大小（粗细）
        /// </summary>
        public int GroupLineSize = 1;

        /// <summary>
        /// 构造
        /// </summary>
        public SettingFormGroupBar()
        {
            // Painting into an off-screen buffer makes the background fill and the drawing on top
            // appear together.
            this.DoubleBuffered = true;//开启双缓冲使用
        }

        protected override void OnPaintBackground(PaintEventArgs e)
        {
            // The parent's back color is used when there is a parent, so the bar blends into its
            // surroundings whatever its own BackColor is.
            using (SolidBrush backColorBrush = new SolidBrush(this.Parent == null ? this.BackColor : this.Parent.BackColor))
            {
                e.Graphics.FillRectangle(backColorBrush, this.ClientRectangle);
            }
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            Size clientSize = this.ClientSize;
            int startPositionForTextOrImage = 0;

            //画底部线条
            if (this.GroupLineColor.A > 0)
            {
                // A default Color has alpha 0, so no line is drawn until GroupLineColor is set to
                // a visible color.
                using (Pen pen = new Pen(this.GroupLineColor, this.GroupLineSize))
                {
                    int lineStartPosition = this.GroupLineStartPositon;
                    // The line is centered on the height, running from GroupLineStartPositon to
                    // the right edge; a 30 high bar with a 1 px line draws it at y 14.
                    int lineY = (clientSize.Height - this.GroupLineSize) / 2;
                    e.Graphics.DrawLine(pen, lineStartPosition, lineY, clientSize.Width, lineY);
                }
            }

            //画icon
            if (this.GroupImage != null)
            {
                Size imageSize = this.GroupImage.Size;
                int imageX = 0;
                // The icon is drawn at its own size at the left edge, centered vertically.
                int imageY = (clientSize.Height - imageSize.Height) / 2;

                e.Graphics.DrawImage(this.GroupImage, imageX, imageY);

                // Text starts 4 px after the icon, so a 16 px icon puts it at x 20; without an
                // icon it starts at 0.
                startPositionForTextOrImage += imageSize.Width + 4;//绘制的起始位置
            }

            //画名称
            if (string.IsNullOrEmpty(this.GroupText) == false)
            {
                using (SolidBrush foreColorBrush = new SolidBrush(this.ForeColor))
                {
                    Rectangle textRectangle = new Rectangle(startPositionForTextOrImage, 0, clientSize.Width, clientSize.Height);
                    StringFormat format = new StringFormat();
                    format.Alignment = StringAlignment.Near;
                    // Text is left-aligned and vertically centered in the area to the right of the
                    // icon.
                    format.LineAlignment = StringAlignment.Center;

                    e.Graphics.DrawString(this.GroupText, this.Font, foreColorBrush, textRectangle, format);
                }
            }
        }
    }
}
