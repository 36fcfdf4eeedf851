/*
 * Rich text box with a one-pixel border drawn in BorderColor in place of the system edge. The edge
 * style is removed when the window is created. The border is then drawn again after each paint and
 * non-client paint message.
 */
using System.Windows.Forms;
using System.Drawing;

namespace Galtetro.UI.Platform
{
    /// <summary>
    /// 单线边框的富文本框控件
    /// </summary>
    public class SingleBorderRichTextBox : RichTextBoxEx
    {
        /// <summary>
        /// 边框颜色
        /// </summary>
        public Color BorderColor = Color.Red;

        /// <summary>
        /// 构造
        /// </summary>
        public SingleBorderRichTextBox()
        {
            // The built-in border is turned off so the drawn border is the only one shown.
            this.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.Padding = new Padding(1);
        }

        /// <summary>
        /// 创建参数
        /// </summary>
        protected override CreateParams CreateParams
        {
            get
            {
                var paras = base.CreateParams;
                // Clearing WS_EX_CLIENTEDGE removes the sunken client edge so only the custom
                // border shows.
                paras.ExStyle &= ~0x0200;
                return paras;
            }
        }

        /// <summary>
        /// 在控件被绘制到窗体时候触发
        /// </summary>
        /// <param name="e"></param>
        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            ControlPaint.DrawBorder(e.Graphics, this.ClientRectangle, this.BorderColor, ButtonBorderStyle.Solid);
        }

        /// <summary>
        /// 重写WndProc方法，绘制边框
        /// </summary>
        /// <param name="m"></param>
        protected override void WndProc(ref Message m)
        {
            base.WndProc(ref m);

            // Only WM_PAINT (0xF) and WM_NCPAINT (0x85) lead to drawing, and drawing happens after
            // the base handler so its painting does not cover the border.
            bool paintFlag = (m.Msg == 0xf || m.Msg == 0x0085);
            if (paintFlag == false)
            {
                return;
            }

            using (Graphics g = Graphics.FromHwnd(Handle))
            {
                using (Pen pen = new Pen(BorderColor))
                {
                    // Width - 1 and Height - 1 keep the right and bottom lines inside the window,
                    // since DrawRectangle includes the far edge.
                    g.DrawRectangle(pen, new Rectangle(0, 0, this.Width - 1, this.Height - 1));
                }
            }
        }
    }
}
