/*
 * An abstract chart panel that hosts a CartesianChartEx child and, when the caption sits at the
 * top, places the child below the drag strip and caption inside the padded panel area. It passes
 * the child's left and right mouse-ups and left double-clicks to the panel's callbacks, with the
 * point turned into panel coordinates. It can hide tooltips and later restore the position the
 * chart had before. Both export methods build a panel-sized bitmap, paint the panel parts, then
 * draw the chart image at the child's offset. Each concrete subclass accepts only its own
 * ChartCard type, builds a render setting, forces its series type and renders into the shared
 * child.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using Galtetro.Model;
using Galtetro.UI.Platform;
using LiveChartsCore.SkiaSharpView.WinForms;
using LiveChartsCore.SkiaSharpView;
using LiveChartsCore.SkiaSharpView.Drawing;
using LiveChartsCore.Kernel;
using LiveChartsCore.Kernel.Sketches;

namespace Galtetro.UI.Platform
{
    /// <summary>
    /// 编辑图表用户控件
    /// </summary>
    public abstract class ChartPanel_CartesianChart : ChartPanelBase
    {
        /// <summary>
        /// The chart child created by the constructor; subclasses render into it and both exports
        /// copy its image.
        /// </summary>
        protected CartesianChartEx _chartRenderControl;
        public CartesianChartEx ChartRender
        {
            get { return _chartRenderControl; }
        }
        /// <summary>
        /// Animation state is read once from the child: animations count as enabled only when
        /// AnimationsSpeed is greater than zero.
        /// </summary>
        public ChartPanel_CartesianChart()
        {
            _chartRenderControl = new CartesianChartEx();

            _chartRenderControl.MouseUpHandle += _chartRenderControl_MouseUpHandle;
            _chartRenderControl.MouseDoubleClickHandle += _chartRenderControl_MouseDoubleClickHandle;

            _oldTimeSpan = _chartRenderControl.AnimationsSpeed;
            _enableAnimation = _oldTimeSpan > TimeSpan.Zero;

            this.Controls.Add(_chartRenderControl);
        }

        /// <summary>
        /// Acts only for the left button when a callback is set. Example: with the child at (10,40)
        /// inside the panel, a double-click at (5,5) in the child is reported at (15,45).
        /// </summary>
        private void _chartRenderControl_MouseDoubleClickHandle(object sender, MouseEventArgs e)
        {
            if (e.Button == MouseButtons.Left && LeftButtonDoubleClickCallback != null)
            {
                Point screenPoint = _chartRenderControl.PointToScreen(e.Location);
                Point clientRealPoint = this.PointToClient(screenPoint);

                // The new arguments keep the original button, click count and wheel delta but
                // carry panel-relative coordinates.
                MouseEventArgs armgs = new MouseEventArgs(e.Button, e.Clicks, clientRealPoint.X, clientRealPoint.Y, e.Delta);
                LeftButtonDoubleClickCallback(this, armgs);
            }
        }

        /// <summary>
        /// Reports clicks on mouse release: the right button goes to RightButtonClickCallback, the
        /// left to LeftButtonClickCallback, and other buttons are ignored.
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
        /// Tooltip position the chart had before it was first hidden, captured on the first call to
        /// SetAllowShowTooltip.
        /// </summary>
        private LiveChartsCore.Measure.TooltipPosition _cachedTooltip = LiveChartsCore.Measure.TooltipPosition.Auto;
        private bool _isOldTooltipCached = false;
        /// <summary>
        /// Caching only once means that after hiding sets Hidden, a later show restores the first
        /// position captured and not Hidden.
        /// </summary>
        private void CacheOldTooltip()
        {
            //cache it
            if (_isOldTooltipCached) { return; }
            _isOldTooltipCached = true;
            _cachedTooltip = _chartRenderControl.TooltipPosition;
        }
        /// <summary>
        /// Example: with the chart at position Top, passing false caches Top and sets Hidden;
        /// passing true afterwards sets Top again.
        /// </summary>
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
            ReLayoutAllControl();
        }

        /// <summary>
        /// The setting's panel colour is given to both the panel and the chart child so they look
        /// like one surface.
        /// </summary>
        protected override void OnPopuldate(ChartCard setting)
        {
            base.OnPopuldate(setting);
            this.BackColor = setting.PanelBackColor;
            _chartRenderControl.WpfChartBackcolor = setting.PanelBackColor;
        }

        protected override void AfterPopuldate()
        {
            base.AfterPopuldate();
            ReLayoutAllControl();
        }

        bool _enableAnimation = true;
        TimeSpan _oldTimeSpan;
        /// <summary>
        /// Returns early until _chartSetting is set, and only the Top caption position changes the
        /// child. Example: panel rect (0,0,400,300), drag strip 20, caption 30 and every padding 5
        /// give left 5, top 50, height 245 and width 390.
        /// </summary>
        protected void ReLayoutAllControl()
        {
            if (_chartSetting == null) { return; }

            if (_captionAreaSetting.Postion == CaptionAreaPosition.Top)
            {
                Rectangle panelRec = GetPanelRectangle_OnNotMouseHoving();
                _chartRenderControl.Left = panelRec.X + _leftEdgePadding;
                _chartRenderControl.Top = panelRec.Y + _dragAreaSetting.AreaHeight + _captionAreaSetting.AreaSize;
                // The child's Top already counts from the client origin, so Height takes away all
                // of it and then the bottom padding.
                _chartRenderControl.Height = panelRec.Height - _chartRenderControl.Top - _bottomEdgePadding;
                _chartRenderControl.Width = panelRec.Width - _leftEdgePadding - _rightEdgePadding;
            }
        }

        /// <summary>
        /// Returns null when the chart gives no image; otherwise returns a new panel-sized bitmap
        /// with the panel colour, the caption when there is caption space and a non-empty title,
        /// and the chart at the same offset it has on screen.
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
                    // Any alignment other than Center or Right falls to Near, the same as Left.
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
        /// Uses the chart image without GUI parts and draws the background, caption and border with
        /// the panel's own paint helpers, so the PDF image follows the panel's painting code
        /// instead of the simpler drawing in ExportImage.
        /// </summary>
        public override Image ExportImage_AsPDFSubImage()
        {
            System.Drawing.Image img = _chartRenderControl.GetChartImageWithoutGUI();
            if (img == null) { return null; }

            Bitmap bitmap = new System.Drawing.Bitmap(Width, Height, System.Drawing.Imaging.PixelFormat.Format32bppArgb);
            using (Graphics g = Graphics.FromImage(bitmap))
            {
                // Wraps the bitmap's Graphics so the OnPaint_ helpers draw into the image instead
                // of onto the screen.
                PaintEventArgs paintArgs = new PaintEventArgs(g, new Rectangle(0, 0, this.Width, this.Height));

                OnPaint_ChartPanelBackground(paintArgs);
                OnPaint_Caption(paintArgs);
                OnPaint_Boder(paintArgs);

                g.DrawImage(img, _chartRenderControl.Left, _chartRenderControl.Top);

                Rectangle panelRec = GetPanelRectangle_OnNotMouseHoving();
                using (Pen dragPen = new Pen(this.ChartPanelColor, 1))
                {
                    // Draws two short one-pixel lines in the panel colour, one pixel below the
                    // panel top, near the right and left ends.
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

        /// <summary>
        /// Drops the child's reference to the data from the last render.
        /// </summary>
        public override void ClearPreviousRenderData()
        {
            _chartRenderControl.PreviousRenderData = null;
        }
    }


    /// <summary>
    /// 编辑堆积柱形图
    /// </summary>
    public class ChartPanel_DuiJiZhuXingTu : ChartPanel_CartesianChart
    {
        /// <summary>
        /// Runs after the base has applied the panel colours; a card of another type or a missing
        /// evaluation callback leaves the chart as it was.
        /// </summary>
        protected override void OnPopuldate(ChartCard setting)
        {
            base.OnPopuldate(setting);
            ChartCard_DuiJiZhuXingTu concreteSetting = setting as ChartCard_DuiJiZhuXingTu;
            if (concreteSetting == null) { return; }

            if (this.ChartDataSourceValueEvalCallback == null) { return; }

            ChartRender_CartesianChart chartRender = new ChartRender_CartesianChart();
            ChartRenderSetting_CartesianChart chartRenderSetting = chartRender.GetChartRenderSetting(concreteSetting, this.ChartDataSourceValueEvalCallback);
            // Set after GetChartRenderSetting, so this subclass always renders stacked columns
            // whatever series type the setting came back with.
            chartRenderSetting.LineType = ChartRenderSetting_CartesianChart.SeriesLineType.StackColumn;

            chartRender.Render(this._chartRenderControl, chartRenderSetting);
        }
    }

    /// <summary>
    /// 编辑堆积条形图
    /// </summary>
    public class ChartPanel_DuiJiTiaoXingTu : ChartPanel_CartesianChart
    {
        /// <summary>
        /// Same flow as the other subclasses, but accepts only ChartCard_DuiJiTiaoXingTu.
        /// </summary>
        protected override void OnPopuldate(ChartCard setting)
        {
            base.OnPopuldate(setting);
            ChartCard_DuiJiTiaoXingTu concreteSetting = setting as ChartCard_DuiJiTiaoXingTu;
            if (concreteSetting == null) { return; }

            if (this.ChartDataSourceValueEvalCallback == null) { return; }

            ChartRender_CartesianChart chartRender = new ChartRender_CartesianChart();
            ChartRenderSetting_CartesianChart chartRenderSetting = chartRender.GetChartRenderSetting(concreteSetting, this.ChartDataSourceValueEvalCallback);
            // Forces stacked rows.
            chartRenderSetting.LineType = ChartRenderSetting_CartesianChart.SeriesLineType.StackRow;

            chartRender.Render(this._chartRenderControl, chartRenderSetting);
        }
    }

    /// <summary>
    /// 编辑横条图
    /// </summary>
    public class ChartPanel_TiaoXingTu : ChartPanel_CartesianChart
    {
        /// <summary>
        /// Accepts only ChartCard_TiaoXingTu; with no evaluation callback nothing is rendered.
        /// </summary>
        protected override void OnPopuldate(ChartCard setting)
        {
            base.OnPopuldate(setting);
            ChartCard_TiaoXingTu concreteSetting = setting as ChartCard_TiaoXingTu;
            if (concreteSetting == null) { return; }

            if (this.ChartDataSourceValueEvalCallback == null) { return; }

            ChartRender_CartesianChart chartRender = new ChartRender_CartesianChart();
            ChartRenderSetting_CartesianChart chartRenderSetting = chartRender.GetChartRenderSetting(concreteSetting, this.ChartDataSourceValueEvalCallback);
            // Forces plain rows.
            chartRenderSetting.LineType = ChartRenderSetting_CartesianChart.SeriesLineType.Row;

            chartRender.Render(this._chartRenderControl, chartRenderSetting);
        }
    }

    /// <summary>
    /// 编辑柱形图
    /// </summary>
    public class ChartPanel_ZhuXingTu : ChartPanel_CartesianChart
    {
        /// <summary>
        /// Accepts only ChartCard_ZhuXingTu.
        /// </summary>
        protected override void OnPopuldate(ChartCard setting)
        {
            base.OnPopuldate(setting);
            ChartCard_ZhuXingTu concreteSetting = setting as ChartCard_ZhuXingTu;
            if (concreteSetting == null) { return; }

            if (this.ChartDataSourceValueEvalCallback == null) { return; }

            ChartRender_CartesianChart chartRender = new ChartRender_CartesianChart();
            ChartRenderSetting_CartesianChart chartRenderSetting = chartRender.GetChartRenderSetting(concreteSetting, this.ChartDataSourceValueEvalCallback);
            // Forces plain columns.
            chartRenderSetting.LineType = ChartRenderSetting_CartesianChart.SeriesLineType.Column;

            chartRender.Render(this._chartRenderControl, chartRenderSetting);
        }
    }

    /// <summary>
    /// 编辑平滑折线图
    /// </summary>
    public class ChartPanel_PingHuaZheXianTu : ChartPanel_CartesianChart
    {
        /// <summary>
        /// Accepts only ChartCard_PingHuaZheXianTu.
        /// </summary>
        protected override void OnPopuldate(ChartCard setting)
        {
            base.OnPopuldate(setting);
            ChartCard_PingHuaZheXianTu concreteSetting = setting as ChartCard_PingHuaZheXianTu;
            if (concreteSetting == null) { return; }

            if (this.ChartDataSourceValueEvalCallback == null) { return; }

            ChartRender_CartesianChart chartRender = new ChartRender_CartesianChart();
            ChartRenderSetting_CartesianChart chartRenderSetting = chartRender.GetChartRenderSetting(concreteSetting, this.ChartDataSourceValueEvalCallback);
            // Forces smoothed lines.
            chartRenderSetting.LineType = ChartRenderSetting_CartesianChart.SeriesLineType.SmoothLine;

            chartRender.Render(this._chartRenderControl, chartRenderSetting);
        }
    }


    /// <summary>
    /// 编辑折线图
    /// </summary>
    public class ChartPanel_ZheXianTu : ChartPanel_CartesianChart
    {
        /// <summary>
        /// Accepts only ChartCard_ZheXianTu.
        /// </summary>
        protected override void OnPopuldate(ChartCard setting)
        {
            base.OnPopuldate(setting);
            ChartCard_ZheXianTu concreteSetting = setting as ChartCard_ZheXianTu;
            if (concreteSetting == null) { return; }

            if (this.ChartDataSourceValueEvalCallback == null) { return; }

            ChartRender_CartesianChart chartRender = new ChartRender_CartesianChart();
            ChartRenderSetting_CartesianChart chartRenderSetting = chartRender.GetChartRenderSetting(concreteSetting, this.ChartDataSourceValueEvalCallback);
            // Forces straight line segments between points.
            chartRenderSetting.LineType = ChartRenderSetting_CartesianChart.SeriesLineType.StraightLine;

            chartRender.Render(this._chartRenderControl, chartRenderSetting);
        }
    }
}
