/*
 * Hosts a ZhiBiaoKaControl that shows an indicator card's texts below the panel's drag and caption
 * areas. OnPopuldate evaluates the card with ChartRender_ZhiBiaoKa and pushes the texts and colors
 * into the control, and AfterPopuldate then lays it out and repaints it. Presses on the child are
 * converted to panel coordinates and passed to the panel's click callbacks, and
 * ExportImage_AsPDFSubImage rebuilds the panel's appearance in an offscreen bitmap.
 */
using Galtetro.Model;
using Galtetro.UI.Micoat.Audit;
using LiveChartsCore.SkiaSharpView;
using LiveChartsCore.SkiaSharpView.WinForms;
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Windows.Forms;

namespace Galtetro.UI.Platform
{
    public class ChartPanel_ZhiBiaoKa : ChartPanelBase
    {
        protected ZhiBiaoKaControl _textRenderControl;
        public ZhiBiaoKaControl TextRenderControl
        {
            get
            {
                return _textRenderControl;
            }
        }

        public ChartPanel_ZhiBiaoKa()
            : base()
        {
            _textRenderControl = new ZhiBiaoKaControl();
            _textRenderControl.MouseDownEventHandle = _textRenderControl_MouseDownHandle;

            Controls.Add(_textRenderControl);
        }

        private void _textRenderControl_MouseDownHandle(MouseEventArgs e)
        {
            if (e.Button == MouseButtons.Right)
            {
                if (RightButtonClickCallback != null)
                {
                    // The location is relative to the child, so it goes through screen coordinates
                    // into panel coordinates: a child at (7,30) pressed at (5,5) gives (12,35).
                    // The left branch does the same; other buttons are dropped, as are presses
                    // whose callback is null.
                    Point mousePointInScreen = _textRenderControl.PointToScreen(e.Location);
                    Point mousePointInPanel = this.PointToClient(mousePointInScreen);

                    MouseEventArgs mouseEventArgsInPanel = new MouseEventArgs(e.Button, e.Clicks, mousePointInPanel.X, mousePointInPanel.Y, e.Delta);
                    RightButtonClickCallback(this, mouseEventArgsInPanel);
                }
            }
            else if (e.Button == MouseButtons.Left)
            {
                if (LeftButtonClickCallback != null)
                {
                    Point mousePointInScreen = _textRenderControl.PointToScreen(e.Location);
                    Point mousePointInPanel = this.PointToClient(mousePointInScreen);

                    MouseEventArgs mouseEventArgsInPanel = new MouseEventArgs(e.Button, e.Clicks, mousePointInPanel.X, mousePointInPanel.Y, e.Delta);
                    LeftButtonClickCallback(this, mouseEventArgsInPanel);
                }
            }


        }

        protected override void OnResize(EventArgs e)
        {
            base.OnResize(e);
            ReLayoutAllControl();
        }

        protected override void OnPopuldate(ChartCard setting)
        {
            base.OnPopuldate(setting);

            // The panel color is applied before the type check, so it is set even when the card is
            // not a ChartCard_ZhiBiaoKa or no evaluation callback exists.
            this.BackColor = setting.PanelBackColor;
            ChartCard_ZhiBiaoKa zhibiaokaSetting = setting as ChartCard_ZhiBiaoKa;
            if (zhibiaokaSetting == null)
                return;

            // Without a callback, the control keeps the texts from any earlier population.
            if (ChartDataSourceValueEvalCallback == null)
                return;

            ChartRender_ZhiBiaoKa renderKernalEngine = new ChartRender_ZhiBiaoKa();
            ChartRenderSetting_ZhiBiaoKa renderSetting = renderKernalEngine.GetChartRenderSetting(zhibiaokaSetting, ChartDataSourceValueEvalCallback);

            renderKernalEngine.Render(_textRenderControl, renderSetting);
        }

        protected override void AfterPopuldate()
        {
            base.AfterPopuldate();

            // Layout runs first so the control repaints at its final bounds; the panel is
            // invalidated as well so its own painting is refreshed.
            ReLayoutAllControl();
            _textRenderControl.ForceRepaint();
            this.Invalidate();
        }

        /// <summary>
        /// TextControl 展示区域
        /// </summary>
        /// <returns></returns>
        protected Rectangle GetTextControlMaxRenderRect()
        {
            // Example: a panel rectangle (0,0,200,100) with left and right padding 2, drag height
            // 10, caption size 20 and bottom padding 3 gives left 7, top 30, width 200-2-2-10=186
            // and height 100-30-3=67. trimLeft is taken off both sides. The height subtracts the
            // absolute top, so a non-zero panel Y reduces it too.
            Rectangle panelRectOnMouseMove = GetPanelRectangle_OnNotMouseHoving();

            int trimLeft = 5;
            int trimBottom = 0;

            int renderLeftPosX = panelRectOnMouseMove.X + _leftEdgePadding + trimLeft;
            int renderTopPosY = panelRectOnMouseMove.Y + _dragAreaSetting.AreaHeight + _captionAreaSetting.AreaSize;
            int renderWidth = panelRectOnMouseMove.Width - _leftEdgePadding - _rightEdgePadding - trimLeft * 2;
            int renderHeight = panelRectOnMouseMove.Height - renderTopPosY - _bottomEdgePadding - trimBottom;

            return new Rectangle(renderLeftPosX, renderTopPosY, renderWidth, renderHeight);
        }

        protected void ReLayoutAllControl()
        {
            // Nothing is laid out before a card has been applied, and with any caption position
            // other than Top the control keeps its current bounds.
            if (_chartSetting == null)
                return;


            // The text control is repositioned for the caption position the panels have (top).
            if (_captionAreaSetting.Postion == CaptionAreaPosition.Top)
            {
                Rectangle maxControlRenderArea = GetTextControlMaxRenderRect();

                // Minus half the caption size: a caption of 20 gives -10.
                _textRenderControl.MainTextLabelOffsetY = -(_captionAreaSetting.AreaSize / 2);
                _textRenderControl.Left = maxControlRenderArea.X;
                _textRenderControl.Top = maxControlRenderArea.Y;
                _textRenderControl.Height = maxControlRenderArea.Height - 0;
                _textRenderControl.Width = maxControlRenderArea.Width;
            }
        }

        public override Image ExportImage_AsPDFSubImage()
        {
            // The child is captured on its own at its current size, which must be non-zero for
            // Bitmap, and is later stamped at its Left/Top over the panel painting.
            Bitmap textControlBitmap = new Bitmap(_textRenderControl.Width, _textRenderControl.Height);
            _textRenderControl.DrawToBitmap(textControlBitmap, new Rectangle(0, 0, _textRenderControl.Width, _textRenderControl.Height));

            Bitmap outOffRender = new Bitmap(this.Width, this.Height, PixelFormat.Format32bppArgb);
            using (Graphics g = Graphics.FromImage(outOffRender))
            {
                
                PaintEventArgs paintEventArgs = new PaintEventArgs(g, new Rectangle(0,0, this.Width,this.Height));
                // Background, caption and border are painted in this order into the offscreen
                // image by the panel's own paint steps, with a clip covering the whole panel.
                OnPaint_ChartPanelBackground(paintEventArgs);
                OnPaint_Caption(paintEventArgs);
                OnPaint_Boder(paintEventArgs);

                g.DrawImage(textControlBitmap, _textRenderControl.Left, _textRenderControl.Top);

                Rectangle panelRect = GetPanelRectangle_OnNotMouseHoving();
                using (Pen lilEdgePen = new Pen(ChartPanelColor, 1))
                {
                    // Two short one-pixel lines in ChartPanelColor are drawn one pixel below the
                    // panel top, from Right-7 to Right-4 and from Left+4 to Left+6.
                    int lilEdgePosY = panelRect.Top + 1;
                    g.DrawLine(lilEdgePen, new Point(panelRect.Right - 7, lilEdgePosY),
                                                                    new Point(panelRect.Right - 4, lilEdgePosY));

                    g.DrawLine(lilEdgePen, new Point(panelRect.Left + 4, lilEdgePosY),
                                                                    new Point(panelRect.Left + 6, lilEdgePosY));
                }
            }

            return outOffRender;
        }
    }
}
