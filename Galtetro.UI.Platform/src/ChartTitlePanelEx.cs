/*
 * Splitter panel that paints an optional bold single-line title over its normal contents. The
 * title uses the panel's ForeColor, a fixed font family with an adjustable size, and the
 * horizontal alignment in TextHAlignment; nothing is drawn when TitleText is null or empty.
 */
using System.Drawing;
using System.Windows.Forms;
using C1.Win.C1Ribbon;
using C1.Win.C1Command;
using C1.Win.C1FlexGrid;
using Galtetro.UI.Controls;
using Galtetro.Model;
using C1.Win.C1SplitContainer;

namespace Galtetro.UI.Platform
{
    public class ChartTitlePanelEx : C1.Win.C1SplitContainer.C1SplitterPanel
    {
        public const string FontName = "微软雅黑";
        public float FontSize = 20.0f;
        public string TitleText = null;
        public TextHorizontalAlignment TextHAlignment = TextHorizontalAlignment.Center;

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            // The title is drawn after the base paint, so it lies on top of the panel's
            // background.
            if (!string.IsNullOrEmpty(TitleText))
            {
                e.Graphics.TextRenderingHint = System.Drawing.Text.TextRenderingHint.AntiAliasGridFit;
                using (SolidBrush stringBrush = new SolidBrush(this.ForeColor))
                {
                    using (Font titleFont = new Font(FontName, this.FontSize, FontStyle.Bold))
                    {
                        Size clientSize = base.ClientSize;
                        Rectangle layoutRectangle = new Rectangle(0, 0, clientSize.Width, clientSize.Height);
                        // The text box is the client area shrunk by one pixel on every side. Text
                        // is centred vertically, and NoWrap keeps it on one line, with overflow
                        // clipped to the box.
                        layoutRectangle.Inflate(-1, -1);
                        StringFormat stringFormat2 = new StringFormat();
                        stringFormat2.LineAlignment = StringAlignment.Center;
                        stringFormat2.FormatFlags |= StringFormatFlags.NoWrap;
                        // Left maps to Near and Right to Far; every other value is centred.
                        switch (this.TextHAlignment)
                        {
                            case TextHorizontalAlignment.Left:
                                stringFormat2.Alignment = StringAlignment.Near;
                                break;
                            case TextHorizontalAlignment.Right:
                                stringFormat2.Alignment = StringAlignment.Far;
                                break;
                            default:
                                stringFormat2.Alignment = StringAlignment.Center;
                                break;
                        }
                        e.Graphics.DrawString(this.TitleText, titleFont, stringBrush, layoutRectangle, stringFormat2);
                    }
                }
            }
        }
    }
}
