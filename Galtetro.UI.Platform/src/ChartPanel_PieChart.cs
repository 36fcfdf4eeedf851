/*
 * Abstract chart panel that embeds a PieChartEx render control, keeps it sized below the drag and
 * caption areas, and forwards its clicks and double-clicks to the panel's callbacks in panel
 * coordinates. Populating sets the back colours and lays the control out; resizing lays it out
 * again. Tooltips can be hidden and later restored from a position cached once. Two exporters
 * composite the chart image onto a panel-sized bitmap: one paints the background and title itself,
 * and the other reuses the panel's own paint steps.
 */
using C1.Win.C1Report;
using System.Windows.Forms;
using C1.Win.C1Ribbon;
using C1.Win.C1TileControl;
using Galtetro.Model;
using Galtetro.UI.Controls;
using C1.Win.C1Command;
using C1.Win.C1FlexGrid;
using LiveChartsCore;
using LiveChartsCore.Kernel;
using LiveChartsCore.Kernel.Sketches;
using LiveChartsCore.Measure;
using LiveChartsCore.SkiaSharpView;
using LiveChartsCore.SkiaSharpView.Painting;
using LiveChartsCore.SkiaSharpView.WinForms;
using SkiaSharp;
using System;
using System.Drawing;

using V2ChartView = LiveChartsCore.SkiaSharpView.WinForms.CartesianChart;


using V2CircleLayout = Galtetro.UI.Platform.SupportInnerRadiusRaido_PieSeries<double>;

namespace Galtetro.UI.Platform
{
    /// <summary>
    /// 编辑统计饼图
    /// </summary>
    public abstract class ChartPanel_PieChart : ChartPanelBase
    {
        protected PieChartEx _chartRenderControl;
        public PieChartEx ChartRender
        {
            get { return _chartRenderControl; }
        }

        /// <summary>
        /// Holds the chart's own tooltip position, captured before the first change so it can be
        /// restored.
        /// </summary>
        LiveChartsCore.Measure.TooltipPosition _cachedTooltip = LiveChartsCore.Measure.TooltipPosition.Auto;
        private bool _isOldTooltipCached = false;
        public ChartPanel_PieChart()
        {
            _chartRenderControl = new PieChartEx();

            _chartRenderControl.MouseUpHandle += _chartRenderControl_MouseUpHandle;
            _chartRenderControl.MouseDoubleClickHandle += _chartRenderControl_MouseDoubleClickHandle;

            this.Controls.Add(_chartRenderControl);
        }

        /// <summary>
        /// Only left double-clicks are forwarded, re-based from the chart's coordinates to this
        /// panel's through screen coordinates.
        /// </summary>
        private void _chartRenderControl_MouseDoubleClickHandle(object sender, MouseEventArgs e)
        {
            if (e.Button == MouseButtons.Left && LeftButtonDoubleClickCallback != null)
            {
                Point screenPoint = _chartRenderControl.PointToScreen(e.Location);
                Point clientRealPoint = this.PointToClient(screenPoint);

                MouseEventArgs armgs = new MouseEventArgs(e.Button, e.Clicks, clientRealPoint.X, clientRealPoint.Y, e.Delta);
                LeftButtonDoubleClickCallback(this, armgs);
            }
        }

        /// <summary>
        /// Clicks are reported on mouse-up. Right and left clicks go to their callbacks with the
        /// point converted to panel coordinates; other buttons are ignored.
        /// </summary>
        private void _chartRenderControl_MouseUpHandle(object sender, MouseEventArgs e)
        {
            if (e.Button == MouseButtons.Right)
            {
                if (RightButtonClickCallback != null)
                {
                    Point screenPoint = _chartRenderControl.PointToScreen(e.Location);
                    Point clientRealPoint = this.PointToClient(screenPoint);

                    MouseEventArgs armgs = new MouseEventArgs(e.Button, e.Clicks, clientRealPoint.X, clientRealPoint.Y, e.Delta);
                    RightButtonClickCallback.Invoke(this, armgs);
                }
            }
            else if (e.Button == MouseButtons.Left)
            {
                if (LeftButtonClickCallback != null)
                {
                    Point screenPoint = _chartRenderControl.PointToScreen(e.Location);
                    Point clientRealPoint = this.PointToClient(screenPoint);

                    MouseEventArgs armgs = new MouseEventArgs(e.Button, e.Clicks, clientRealPoint.X, clientRealPoint.Y, e.Delta);
                    LeftButtonClickCallback.Invoke(this, armgs);
                }
            }
        }

        /// <summary>
        /// The flag makes only the first call record the position, so a later call never stores
        /// Hidden as the original. For example, Auto is cached on the first hide, and showing again
        /// restores Auto.
        /// </summary>
        private void CacheOldTooltip()
        {
            //cache it
            if (_isOldTooltipCached) { return; }
            _isOldTooltipCached = true;
            _cachedTooltip = _chartRenderControl.TooltipPosition;
        }
        public override void SetAllowShowTooltip(bool allowShowTooltip)
        {
            CacheOldTooltip();
            if (allowShowTooltip)
            {
                _chartRenderControl.TooltipPosition = _cachedTooltip;
            }
            else
            {
                _chartRenderControl.TooltipPosition = LiveChartsCore.Measure.TooltipPosition.Hidden;
            }
        }

        protected override void OnResize(EventArgs e)
        {
            base.OnResize(e);
            ReLayoutAllControl(false);
        }

        protected override void OnPopuldate(ChartCard setting)
        {
            base.OnPopuldate(setting);
            this.BackColor = setting.PanelBackColor;
            // The chart's own background is set to the card colour as well, so it matches the
            // panel.
            _chartRenderControl.WpfChartBackcolor = setting.PanelBackColor;
            ReLayoutAllControl(true);
        }

        protected override void AfterPopuldate()
        {
            base.AfterPopuldate();
            _chartRenderControl.Visible = false;
            _chartRenderControl.Visible = true;
        }

        /// <summary>
        /// Places the chart below the drag and caption areas, inside the left, right and bottom
        /// padding; it acts only when the caption sits on top and a setting is loaded.
        /// </summary>
        protected void ReLayoutAllControl(bool isNeedAnimation = false)
        {
            if (_chartSetting == null) { return; }

            if (_captionAreaSetting.Postion == CaptionAreaPosition.Top)
            {
                Rectangle panelRec = GetPanelRectangle_OnNotMouseHoving();
                _chartRenderControl.Left = panelRec.X + _leftEdgePadding;
                _chartRenderControl.Top = panelRec.Y + _dragAreaSetting.AreaHeight + _captionAreaSetting.AreaSize;
                _chartRenderControl.Height = panelRec.Height - _chartRenderControl.Top - _bottomEdgePadding;
                _chartRenderControl.Width = panelRec.Width - _leftEdgePadding - _rightEdgePadding;
            }
        }

        /// <summary>
        /// Returns null when the chart gives no image. Otherwise it fills the panel colour, draws
        /// the title when the caption area is non-empty and a title exists, and places the chart at
        /// its control offset.
        /// </summary>
        public override System.Drawing.Image ExportImage()
        {
            System.Drawing.Image img = _chartRenderControl.GetChartImage();

            if (img == null) { return null; }

            Bitmap bitmap = new System.Drawing.Bitmap(Width, Height, System.Drawing.Imaging.PixelFormat.Format32bppArgb);
            using (Graphics g = Graphics.FromImage(bitmap))
            {
                //画背景
                using (SolidBrush backBrush = new SolidBrush(this.ChartPanelColor))
                {
                    g.FillRectangle(backBrush, 0, 0, this.Width, this.Height);
                }

                //画标题
                if (_captionAreaSetting.AreaSize > 0 && !string.IsNullOrEmpty(_chartSetting.ChartTitle))
                {
                    Rectangle captionRec = GetCaptionAreaRectangle();
                    StringFormat format = new StringFormat();
                    format.LineAlignment = StringAlignment.Center;
                    // Left, and any value not listed, map to Near, so an unknown alignment renders
                    // left-aligned.
                    switch (_chartSetting.ChartTitleAlignment)
                    {
                        case ChartTextHorizontalAlignment.Center:
                            format.Alignment = StringAlignment.Center;
                            break;
                        case ChartTextHorizontalAlignment.Right:
                            format.Alignment = StringAlignment.Far;
                            break;
                        case ChartTextHorizontalAlignment.Left:
                        default:
                            format.Alignment = StringAlignment.Near;
                            break;
                    }

                    // The caption colour comes from the palette of the chart's style setting.
                    ChartStyleManager.ChartStyleSetting chartStyleSetting = ChartStyleManager.GetNotNullChartStyleSetting(_chartSetting.ChartStyleId);
                    using (SolidBrush captionBrush = new SolidBrush(chartStyleSetting.ColorPalette.ChartControlCaptionColor))
                    {
                        g.DrawString(_chartSetting.ChartTitle, Galtetro.Model.ChartCard.ChartTitleFont, captionBrush, captionRec, format);
                    }
                }

                //画bitmap位置
                g.DrawImage(img, _chartRenderControl.Left, _chartRenderControl.Top);
            }

            return bitmap;
        }
        /// <summary>
        /// The PDF variant uses the chart image without interface elements and paints the
        /// background, caption and border through the panel's own paint methods.
        /// </summary>
        public override Image ExportImage_AsPDFSubImage()
        {
            System.Drawing.Image img = _chartRenderControl.GetChartImageWithoutGUI();
            if (img == null) { return null; }

            Bitmap bitmap = new System.Drawing.Bitmap(Width, Height, System.Drawing.Imaging.PixelFormat.Format32bppArgb);
            using (Graphics g = Graphics.FromImage(bitmap))
            {
                PaintEventArgs paintArgs = new PaintEventArgs(g, new Rectangle(0, 0, this.Width, this.Height));

                OnPaint_ChartPanelBackground(paintArgs);
                OnPaint_Caption(paintArgs);
                OnPaint_Boder(paintArgs);

                g.DrawImage(img, _chartRenderControl.Left, _chartRenderControl.Top);

                // Paints two short segments in the panel colour at one pixel below the panel top,
                // from Right-7 to Right-4 and from Left+4 to Left+6. They are drawn over whatever
                // the border step left at those spots.
                Rectangle panelRec = GetPanelRectangle_OnNotMouseHoving();
                using (Pen dragPen = new Pen(this.ChartPanelColor, 1))
                {
                    int yPos = panelRec.Top + 1; ;
                    g.DrawLine(dragPen, new Point(panelRec.Right - 7, yPos), new Point(panelRec.Right - 4, yPos));
                    g.DrawLine(dragPen, new Point(panelRec.Left + 4, yPos), new Point(panelRec.Left + 6, yPos));
                }
            }
            return bitmap;
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();

        }

        public override void ClearPreviousRenderData()
        {
            // Clears the stored data from the previous render on the chart control.
            _chartRenderControl.PreviousRenderData = null;
        }
    }
}
