/*
 * A toolbar that, when IsRepaintText is set, draws each linked command's text again over the base
 * painting in RepaintTextColor, centered in the link's bounds and cut with an ellipsis when it
 * does not fit.
 */
using C1.Win.C1Command;
using C1.Win.C1Themes;
using System.Drawing;
using System.Windows.Forms;

namespace Galtetro.UI.Platform
{
    public class C1ToolBarEx_MenuTextRepaint : C1.Win.C1Command.C1ToolBar
    {        
        public bool IsRepaintText= false;
        public Color RepaintTextColor=Color.Black;

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);

            // With the flag off, only the base painting is shown.
            if (IsRepaintText == false)
                return;

            foreach (C1CommandLink cl in CommandLinks)
            {
                // 忽略掉没有命令的和皮肤原本就画过的（处于高亮状态的）
                if (cl.Command != null && cl.State == ItemStateEnum.Normal)
                {
                    Rectangle rect = cl.Bounds;
                    // Links with empty bounds or with null or empty command text are skipped,
                    // since there is no area or nothing to draw.
                    if (!rect.IsEmpty)
                    {
                        string text = cl.Command.Text;
                        if (!string.IsNullOrEmpty(text))
                        {
                            // 居中对齐处理
                            TextFormatFlags flags = TextFormatFlags.EndEllipsis | TextFormatFlags.HorizontalCenter | TextFormatFlags.VerticalCenter;
                            // 绘制文本
                            TextRenderer.DrawText(e.Graphics, text, this.Font, rect, this.RepaintTextColor, flags);
                        }
                    }
                }
            }
        }
    }
}
