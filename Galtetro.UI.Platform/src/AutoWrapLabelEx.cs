/*
 * A control that paints its Text word-wrapped inside its client area, one pixel in from each edge,
 * aligned by the public AlignmentH and AlignmentV fields, over a background taken from the
 * parent's BackColor when it has a parent.
 */
using System.Drawing;
using System.Windows.Forms;

namespace Galtetro.UI.Platform
{
    public class AutoWrapLabelEx : Control
    {
        /// <summary>
        /// Left at the enum default, Near, so text starts at the top unless a caller sets it.
        /// </summary>
        public StringAlignment AlignmentV;
        public StringAlignment AlignmentH = StringAlignment.Center;

        public AutoWrapLabelEx()
        {
            DoubleBuffered = true;
            // Repainting on every resize lets the wrapped lines reflow to the new width.
            ResizeRedraw = true;
        }

        protected override void OnPaintBackground(PaintEventArgs pevent)
        {
            // 背景色处理：父容器颜色优先
            Color bgColor = Parent != null ? Parent.BackColor : BackColor;

            using (SolidBrush bgBrush = new SolidBrush(bgColor))
            {
                pevent.Graphics.FillRectangle(bgBrush, ClientRectangle);
            }
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);

            using (SolidBrush fgBrush = new SolidBrush(ForeColor))
            using (StringFormat sf = new StringFormat())
            {
                Size controlSize = ClientSize;

                Rectangle textRect = new Rectangle(0, 0, controlSize.Width, controlSize.Height);

                // Example: a 100x30 client area gives the text rectangle (1,1,98,28), and
                // DrawString breaks lines at that width.
                textRect.Inflate(-1, -1);

                sf.Alignment = AlignmentH;
                sf.LineAlignment = AlignmentV;

                e.Graphics.DrawString(Text, Font, fgBrush, textRect, sf);
            }
        }
    }

}
