/*
 * Shows a metric card: a large main text above a smaller secondary text, laid out around the
 * control's vertical center. On every resize, DoLayout measures the main text and picks the
 * largest bold font between 12 and 30 that fits both the width and the allowed height, found by
 * repeatedly halving the size range. When only one text is present, the main text is centered
 * alone, or the secondary text is placed from the center line down. Mouse presses on the card or
 * on either label reach MouseDownEventHandle with coordinates in the card's own client space.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using Galtetro.UI.Controls;
using Galtetro.UI.Platform;
using Galtetro.UI.Micoat.Audit;

namespace Galtetro.UI.Micoat.Audit
{
    /// <summary>
    /// 指标卡控件
    /// </summary>
    public class ZhiBiaoKaControl : Panel
    {
        #region 相关参数
        /// <summary>
        /// 主标签距离顶部的偏移量
        /// </summary>
        public int MainTextLabelOffsetY;

        /// <summary>
        /// 两个文本标签的间距
        /// </summary>
        public int TwoTextLabelSpace;

        /// <summary>
        /// 两个文本标签间距的最大值，不管数值有多大，最大的间距也只会是这个值
        /// </summary>
        protected const int TwoTextLabelSpaceMaxValue = 15;

        /// <summary>
        /// 两个文本标签间距的最小值
        /// </summary>
        protected const int TwoTextLabelSpaceMinValue = 0;

        /// <summary>
        /// 主文本大标签字体
        /// </summary>
        protected static readonly Font _mainLabelFont = new Font(ZhiBiaoKaControl.FontName, 25, FontStyle.Bold);

        /// <summary>
        /// 副文本小标签字体
        /// </summary>
        protected static readonly Font _secondrayLabelFont = new Font(ZhiBiaoKaControl.FontName, 10);

        /// <summary>
        /// 主文本自适应时的最大字号
        /// </summary>
        protected static readonly float _maxFontSize = 30;

        /// <summary>
        /// 主文本自适应时的最小字号
        /// </summary>
        protected static readonly float _minFontSize = 12;

        /// <summary>
        /// 字体缓存，字体缓存能提高系统的运行效率
        /// </summary>
        protected static Dictionary<string, Font> _fontCacheDir = new Dictionary<string, Font>(StringComparer.OrdinalIgnoreCase);

        /// <summary>
        /// 指标卡内文本默认字体
        /// </summary>
        protected const string FontName = "微软雅黑";//字体名称
        #endregion

        /// <summary>
        /// 鼠标按下时的处理方法，坐标均已转换为本控件的坐标
        /// </summary>
        public Action<MouseEventArgs> MouseDownEventHandle;

        /// <summary>
        /// 主文本大标签
        /// </summary>
        public UseParentBackColorLabel MainTextLabel
        {
            get;
            protected set;
        }

        /// <summary>
        /// 副文本小标签
        /// </summary>
        public AutoWrapLabelEx SecondrayTextLabel
        {
            get;
            protected set;
        }

        #region 相关方法
        /// <summary>
        /// 构造
        /// </summary>
        public ZhiBiaoKaControl()
        {
            // The main label is bottom-aligned (Far), so its text rests on the center line once
            // DoLayout puts the label's bottom there. DoLayout sets the secondary label's position
            // and width but never its height, so this fixed 1000 px height stays.
            this.MainTextLabel = new UseParentBackColorLabel() { AutoSize = false, AlignmentV = StringAlignment.Far, Height = 40 };
            this.SecondrayTextLabel = new AutoWrapLabelEx() { AlignmentV = StringAlignment.Near, Height = 1000 };
            this.Controls.Add(this.SecondrayTextLabel);
            this.Controls.Add(this.MainTextLabel);

            // The main label is added last and brought to the front so it draws above the tall
            // secondary label where the two overlap.
            this.MainTextLabel.BringToFront();
            this.MainTextLabel.Padding = new Padding(0);
            this.MainTextLabel.Location = new Point(0, 0);
            this.SecondrayTextLabel.Location = new Point(0, 0);

            // These shared static fonts are only starting values; DoLayout replaces the main
            // label's font with one sized to its text.
            this.MainTextLabel.Font = ZhiBiaoKaControl._mainLabelFont;
            this.SecondrayTextLabel.Font = ZhiBiaoKaControl._secondrayLabelFont;

            // Both labels cover parts of the card, so their presses are forwarded to give callers
            // one handler for the whole card.
            this.MainTextLabel.MouseDown += new MouseEventHandler(MainTextLabel_MouseDown);
            this.SecondrayTextLabel.MouseDown += new MouseEventHandler(SecondrayTextLabel_MouseDown);
        }

        /// <summary>
        /// 副标题鼠标按下
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void SecondrayTextLabel_MouseDown(object sender, MouseEventArgs e)
        {
            if (this.MouseDownEventHandle != null)
            {
                // The point is mapped from label coordinates to screen and back to card
                // coordinates; a press at (5,5) in a label placed at (0,40) reaches the handler as
                // (5,45).
                Point screenMousePosi = this.SecondrayTextLabel.PointToScreen(e.Location);
                Point clientMousePosi = this.PointToClient(screenMousePosi);
                MouseEventArgs newArgs = new MouseEventArgs(e.Button, e.Clicks, clientMousePosi.X, clientMousePosi.Y, e.Delta);
                this.MouseDownEventHandle(newArgs);
            }
        }

        /// <summary>
        /// 主标题鼠标按下
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void MainTextLabel_MouseDown(object sender, MouseEventArgs e)
        {
            if (this.MouseDownEventHandle != null)
            {
                // Uses the same mapping as the secondary label, from main label coordinates to
                // card coordinates.
                Point screenMousePosi = this.MainTextLabel.PointToScreen(e.Location);
                Point clientMousePosi = this.PointToClient(screenMousePosi);
                MouseEventArgs newArgs = new MouseEventArgs(e.Button, e.Clicks, clientMousePosi.X, clientMousePosi.Y, e.Delta);
                this.MouseDownEventHandle(newArgs);
            }
        }

        /// <summary>
        /// 控件鼠标按下
        /// </summary>
        /// <param name="e"></param>
        protected override void OnMouseDown(MouseEventArgs e)
        {
            base.OnMouseDown(e);


            // Presses on the card itself already carry card coordinates, so they are passed on
            // unchanged.
            if (this.MouseDownEventHandle != null)
            {
                this.MouseDownEventHandle(e);
            }
        }

        /// <summary>
        /// 控件尺寸发生改变事件
        /// </summary>
        /// <param name="e"></param>
        protected override void OnSizeChanged(EventArgs e)
        {
            base.OnSizeChanged(e);
            // Layout depends on the current size and label texts, so it is recomputed after every
            // size change.
            this.DoLayout();
        }

        /// <summary>
        /// 重绘整个控件
        /// </summary>
        /// <param name="e"></param>
        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
        }

        /// <summary>
        /// 强制重绘，此方法用于当发现指标控显示不太正常的时候，强制刷新一下
        /// </summary>
        public void ForceRepaint()
        {
            // Invalidate without arguments does not invalidate child controls, so both labels are
            // invalidated explicitly along with the card.
            this.MainTextLabel.Invalidate();
            this.SecondrayTextLabel.Invalidate();
            this.Invalidate();
        }

        /// <summary>
        /// 布局内部成员控件
        /// </summary>
        public void DoLayout()
        {
            // The main label's top offset is fixed at zero, so the work area is the full height
            // and the center line is half of it; a card 120 high has its center line at 60.
            int mainLabelTopOffset = 0;
            int workspace = this.Height - mainLabelTopOffset;
            int centerLine = mainLabelTopOffset + workspace / 2;

            // With no main text, the main label is hidden and any secondary text is shown from the
            // center line down, across the full width.
            if (this.MainTextLabel == null || string.IsNullOrEmpty(this.MainTextLabel.Text))
            {
                this.MainTextLabel.Visible = false;

                if (string.IsNullOrEmpty(this.SecondrayTextLabel.Text))
                {
                    this.SecondrayTextLabel.Visible = false;
                }
                else
                {
                    this.SecondrayTextLabel.Left = 0;
                    this.SecondrayTextLabel.Top = centerLine;
                    this.SecondrayTextLabel.Width = this.Width;
                }
                return;
            }

            // Text is measured against the width minus a 20 px left allowance, although the label
            // is later given the full width.
            int labelLeft = 20;
            int mainLabelOffsetY = 0;
            int labelWidth = this.Width - labelLeft;
            // MainLabelHeight (float) is the measured height the label will get, while
            // mainLabelHeight (int) is the height the text is allowed to need.
            float MainLabelHeight = 0;

            Font defaultFont = null;
            int mainLabelHeight = workspace;

            // With a secondary text present, the main text may use only the upper half of the work
            // area.
            if (string.IsNullOrEmpty(this.SecondrayTextLabel.Text) == false)//文本二存在时
            {
                mainLabelHeight = workspace / 2;
            }

            // All sizes are measured with the main label's own Graphics.
            using (Graphics graphics = this.MainTextLabel.CreateGraphics())
            {
                using (Font maxFont = new Font(FontName, ZhiBiaoKaControl._maxFontSize, FontStyle.Bold))//绘制的最大字体
                {
                    // The largest size is tried first; if the text fits both limits at 30 pt, no
                    // search is needed.
                    SizeF maxStringWidth = graphics.MeasureString(this.MainTextLabel.Text, maxFont);
                    if (labelWidth >= maxStringWidth.Width && maxStringWidth.Height <= mainLabelHeight)
                    {
                        MainLabelHeight = maxStringWidth.Height + mainLabelOffsetY;
                        defaultFont = new Font(FontName, ZhiBiaoKaControl._maxFontSize, FontStyle.Bold);
                    }
                    else
                    {
                        using (Font minFont = new Font(FontName, ZhiBiaoKaControl._minFontSize, FontStyle.Bold))//绘制的最小字体
                        {
                            // If the text at 12 pt is already at least as wide as the available
                            // width yet fits the height, the minimum size is taken directly.
                            SizeF minStringWidth = graphics.MeasureString(this.MainTextLabel.Text, minFont);
                            if (labelWidth <= minStringWidth.Width && minStringWidth.Height <= mainLabelHeight)
                            {
                                MainLabelHeight = minStringWidth.Height + mainLabelOffsetY;
                                defaultFont = new Font(FontName, ZhiBiaoKaControl._minFontSize, FontStyle.Bold);
                            }
                            else//最小字体 < default < 最大字体
                            {
                                //二分方式确定中间值

                                float leftSize = ZhiBiaoKaControl._maxFontSize;
                                // leftSize holds the upper bound of the search and rightSize the
                                // lower bound.
                                float rightSize = ZhiBiaoKaControl._minFontSize;

                                float finalFontSize = 0;

                                // Each pass halves the range: a size that fits becomes the new
                                // lower bound and one that doesn't becomes the upper bound, so
                                // finalFontSize ends as the largest fitting size tried. From 12 to
                                // 30 the first try is 21, then 25.5 if that fits or 16.5 if not,
                                // stopping once the bounds are within 0.1.
                                while (leftSize - rightSize > 0.1F)
                                {
                                    float median = (leftSize + rightSize) / 2.0F;

                                    using (Font curFont = new Font(FontName, median, FontStyle.Bold))
                                    {
                                        SizeF curFontStringWidth = graphics.MeasureString(this.MainTextLabel.Text, curFont);

                                        if (labelWidth >= curFontStringWidth.Width && curFontStringWidth.Height <= mainLabelHeight)
                                        {
                                            finalFontSize = median;
                                            rightSize = median;
                                            continue;
                                        }
                                        else
                                        {
                                            leftSize = median;
                                        }
                                    }
                                }

                                // If no size tried fitted, finalFontSize is still 0 and is raised
                                // to the 12 pt minimum, and the text may then exceed its limits.
                                if (finalFontSize < ZhiBiaoKaControl._minFontSize)
                                {
                                    finalFontSize = _minFontSize;
                                }

                                using (Font font = new Font(FontName, finalFontSize, FontStyle.Bold))
                                {
                                    // The label height comes from the text measured at the chosen
                                    // size.
                                    MainLabelHeight = graphics.MeasureString(this.MainTextLabel.Text, font).Height + mainLabelOffsetY;
                                    defaultFont = new Font(FontName, finalFontSize, FontStyle.Bold);
                                }
                            }
                        }
                    }
                }
            }

            // Layout is suspended while font, size, position and visibility change, and resumed in
            // finally so a logged exception still leaves layout resumed.
            this.SuspendLayout();

            //排布大标签
            try
            {
                this.MainTextLabel.Visible = true;
                this.MainTextLabel.Font = defaultFont;
                this.MainTextLabel.Height = (int)MainLabelHeight;
                this.MainTextLabel.Width = this.Width;

                this.MainTextLabel.Left = 0;
                if (string.IsNullOrEmpty(this.SecondrayTextLabel.Text))
                {
                    this.SecondrayTextLabel.Visible = false;

                    // On its own, the main label is centered vertically; in a card 100 high, a 40
                    // high label gets top 30.
                    this.MainTextLabel.Top = mainLabelTopOffset + (workspace - this.MainTextLabel.Height) / 2;

                }
                else
                {
                    this.SecondrayTextLabel.Visible = true;

                    this.SecondrayTextLabel.Left = 0;
                    this.SecondrayTextLabel.Width = this.Width;

                    // The integer cast truncates before multiplying, so the gap is 0 when the work
                    // area is under 300 and 15 from 300 on; a 250 high card gets 0 and a 450 high
                    // card gets 15.
                    int space = (int)((workspace / 300.0F)) * TwoTextLabelSpaceMaxValue;
                    if (space >= TwoTextLabelSpaceMaxValue)
                    {
                        space = TwoTextLabelSpaceMaxValue;
                    }

                    // The main label's bottom rests on the center line and the secondary label
                    // starts the gap below it.
                    this.MainTextLabel.Top = centerLine - this.MainTextLabel.Height;
                    this.SecondrayTextLabel.Top = centerLine + space;
                }
            }
            catch (Exception e)
            {
                LogWriter.Log(e);
            }
            finally
            {
                this.ResumeLayout(true);
            }
        }
        #endregion
    }
}
