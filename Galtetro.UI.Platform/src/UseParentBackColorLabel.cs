/*
 * Label that fills its background with its parent's back color, so it blends with whatever it sits
 * on. It draws its text with separately settable horizontal and vertical alignment.
 * ZhiBiaoKaControl uses it for its main text, with vertical alignment Far.
 */
using System.Drawing;
using System.Windows.Forms;

namespace Galtetro.UI.Platform
{
    /// <summary>
    /// 支持背景色透明的label，透明时，绘制的背景色等于父级的背景色
    /// </summary>
    public class UseParentBackColorLabel : Control
    {
        /// <summary>
        /// 水平对齐方式
        /// </summary>
        public StringAlignment AlignmentH = StringAlignment.Center;

        /// <summary>
        /// 垂直对齐方式
        /// </summary>
        public StringAlignment AlignmentV;

        /// <summary>
        /// 构造
        /// </summary>
        public UseParentBackColorLabel()
        {
            this.DoubleBuffered = true;//开启双缓冲
        }

        /// <summary>
        /// 绘制背景
        /// </summary>
        /// <param name="pevent"></param>
        protected override void OnPaintBackground(PaintEventArgs pevent)
        {
            // Without a parent, the label's own BackColor is used.
            Color backColor = (this.Parent == null ? this.BackColor : this.Parent.BackColor);
            using (SolidBrush backColorBrush = new SolidBrush(backColor))
            {
                pevent.Graphics.FillRectangle(backColorBrush, this.ClientRectangle);
            }
        }

        /// <summary>
        /// 绘制控件
        /// </summary>
        /// <param name="e"></param>
        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);

            using (SolidBrush foreColorBrush = new SolidBrush(this.ForeColor))
            {
                using (StringFormat format = new StringFormat())
                {
                    Size clientSize = this.ClientSize;
                    Rectangle rectangle = new Rectangle(0, 0, clientSize.Width, clientSize.Height);
                    // The text area is inset by one pixel on every side, so a 100 by 40 label
                    // draws its text inside 98 by 38 at (1, 1).
                    rectangle.Inflate(-1, -1);
                    format.Alignment = this.AlignmentH;
                    // AlignmentV keeps the enum's zero value, Near, unless it is set, while
                    // AlignmentH starts as Center.
                    format.LineAlignment = this.AlignmentV;
                    e.Graphics.DrawString(this.Text, this.Font, foreColorBrush, rectangle, format);
                }
            }
        }
    }
}
