// Stands in for the common part of LiveCharts' WinForms charts: a control that paints an in-memory
// SkiaSharp chart at its own size, shows the hovered points in a tooltip and is itself a chart view
// (IChartView), all of whose state is the in-memory chart's.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.Linq;
using System.Windows.Forms;
using LiveChartsCore.Drawing;
using LiveChartsCore.Kernel;
using LiveChartsCore.Kernel.Events;
using LiveChartsCore.Kernel.Sketches;
using LiveChartsCore.Measure;
using LiveChartsCore.Motion;
using LiveChartsCore.Painting;
using LiveChartsCore.SkiaSharpView.SKCharts;
using LiveChartsCore.VisualElements;
using SkiaSharp;

namespace LiveChartsCore.SkiaSharpView.WinForms
{
    /// <summary>
    /// The library's controls draw on a SkiaSharp canvas and pass pointer presses to the chart.
    /// This stub copies a still image of the in-memory chart into a GDI+ bitmap on each paint and
    /// handles only mouse moves and leaves. A click therefore never raises DataPointerDown,
    /// ChartPointPointerDown or VisualElementsPointerDown here.
    /// </summary>
    public abstract class ChartControl : Control, IChartView
    {
        private readonly InMemorySkiaSharpChart _chart;
        private readonly IChartView _view;
        private readonly ToolTip _toolTip = new ToolTip();
        private string _toolTipText;

        protected ChartControl(InMemorySkiaSharpChart chart)
        {
            _chart = chart;
            _view = (IChartView)chart;
            SizeChanged += (s, e) => Invalidate();
            MouseLeave += (s, e) => ShowToolTip(null, Point.Empty);
        }

        public LegendPosition LegendPosition
        {
            get { return _view.LegendPosition; }
            set { _view.LegendPosition = value; Invalidate(); }
        }

        public Paint LegendTextPaint
        {
            get { return _view.LegendTextPaint; }
            set { _view.LegendTextPaint = value; Invalidate(); }
        }

        public double LegendTextSize
        {
            get { return _view.LegendTextSize; }
            set { _view.LegendTextSize = value; Invalidate(); }
        }

        public TooltipPosition TooltipPosition
        {
            get { return _view.TooltipPosition; }
            set { _view.TooltipPosition = value; }
        }

        public Paint TooltipTextPaint
        {
            get { return _view.TooltipTextPaint; }
            set { _view.TooltipTextPaint = value; Invalidate(); }
        }

        public double TooltipTextSize
        {
            get { return _view.TooltipTextSize; }
            set { _view.TooltipTextSize = value; Invalidate(); }
        }

        public TimeSpan AnimationsSpeed
        {
            get { return _view.AnimationsSpeed; }
            set { _view.AnimationsSpeed = value; }
        }

        public Func<float, float> EasingFunction
        {
            get { return _view.EasingFunction; }
            set { _view.EasingFunction = value; }
        }

        /// <summary>The control that receives the mouse: this one, as it draws the chart itself.</summary>
        public Control GetDrawnControl()
        {
            return this;
        }

        /// <summary>The strategy that finds the hovered points.</summary>
        protected abstract FindingStrategy HoverFindingStrategy { get; }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            int width = ClientSize.Width;
            int height = ClientSize.Height;
            if (width <= 0 || height <= 0)
                return;

            _chart.Width = width;
            _chart.Height = height;
            _chart.Background = new SKColor(BackColor.R, BackColor.G, BackColor.B, BackColor.A);
            using (SKImage image = _chart.GetImage())
            using (Bitmap bitmap = new Bitmap(width, height, PixelFormat.Format32bppArgb))
            {
                BitmapData data = bitmap.LockBits(new Rectangle(0, 0, width, height), ImageLockMode.WriteOnly, PixelFormat.Format32bppArgb);
                image.ReadPixels(new SKImageInfo(width, height, SKColorType.Bgra8888, SKAlphaType.Unpremul), data.Scan0, data.Stride, 0, 0);
                bitmap.UnlockBits(data);
                e.Graphics.DrawImageUnscaled(bitmap, 0, 0);
            }
        }

        /// <summary>
        /// The library draws its tooltip inside the chart, styled by TooltipTextPaint,
        /// TooltipTextSize and TooltipBackgroundPaint and placed by TooltipPosition. Here hovering
        /// shows a plain WinForms tooltip of text lines beside the cursor, which ignores those
        /// paints and only checks whether TooltipPosition is Hidden.
        /// </summary>
        protected override void OnMouseMove(MouseEventArgs e)
        {
            base.OnMouseMove(e);
            string text = null;
            if (TooltipPosition != TooltipPosition.Hidden)
            {
                try
                {
                    text = string.Join(Environment.NewLine, _view.GetPointsAt(new LvcPointD(e.X, e.Y), HoverFindingStrategy, FindPointFor.HoverEvent).Select(ToolTipLine));
                }
                catch (Exception)
                {
                    // A chart that was never drawn has no points to find.
                }
            }
            ShowToolTip(string.IsNullOrEmpty(text) ? null : text, new Point(e.X + 12, e.Y + 12));
        }

        private static string ToolTipLine(ChartPoint point)
        {
            ISeries series = point.Context.Series;
            string secondary = series.GetSecondaryToolTipText(point);
            string line = string.IsNullOrEmpty(series.Name) ? string.Empty : series.Name + ": ";
            line += series.GetPrimaryToolTipText(point);
            return string.IsNullOrEmpty(secondary) ? line : secondary + "  " + line;
        }

        private void ShowToolTip(string text, Point location)
        {
            if (text == _toolTipText)
                return;
            _toolTipText = text;
            if (text == null)
                _toolTip.Hide(this);
            else
                _toolTip.Show(text, this, location);
        }

        // IChartView: everything is the in-memory chart's.
        IEnumerable<ChartPoint> IChartView.GetPointsAt(LvcPointD point, FindingStrategy strategy, FindPointFor findPointFor) { return _view.GetPointsAt(point, strategy, findPointFor); }
        IEnumerable<IChartElement> IChartView.GetVisualsAt(LvcPointD point) { return _view.GetVisualsAt(point); }
        void IChartView.OnDataPointerDown(IEnumerable<ChartPoint> points, LvcPoint pointer) { _view.OnDataPointerDown(points, pointer); }
        void IChartView.OnHoveredPointsChanged(IEnumerable<ChartPoint> newItems, IEnumerable<ChartPoint> oldItems) { _view.OnHoveredPointsChanged(newItems, oldItems); }
        void IChartView.InvokeOnUIThread(Action action) { _view.InvokeOnUIThread(action); }
        void IChartView.Invalidate() { Invalidate(); }
        void IChartView.OnVisualElementPointerDown(IEnumerable<IInteractable> visualElements, LvcPoint pointer) { _view.OnVisualElementPointerDown(visualElements, pointer); }
        Chart IChartView.CoreChart { get { return _view.CoreChart; } }
        bool IChartView.DesignerMode { get { return _view.DesignerMode; } }
        LvcColor IChartView.BackColor { get { return _view.BackColor; } set { _view.BackColor = value; } }
        LvcSize IChartView.ControlSize { get { return _view.ControlSize; } }
        Margin IChartView.DrawMargin { get { return _view.DrawMargin; } set { _view.DrawMargin = value; } }
        TimeSpan IChartView.UpdaterThrottler { get { return _view.UpdaterThrottler; } set { _view.UpdaterThrottler = value; } }
        Paint IChartView.LegendBackgroundPaint { get { return _view.LegendBackgroundPaint; } set { _view.LegendBackgroundPaint = value; } }
        Paint IChartView.TooltipBackgroundPaint { get { return _view.TooltipBackgroundPaint; } set { _view.TooltipBackgroundPaint = value; } }
        bool IChartView.AutoUpdateEnabled { get { return _view.AutoUpdateEnabled; } set { _view.AutoUpdateEnabled = value; } }
        CoreMotionCanvas IChartView.CoreCanvas { get { return _view.CoreCanvas; } }
        VisualElement IChartView.Title { get { return _view.Title; } set { _view.Title = value; } }
        IChartLegend IChartView.Legend { get { return _view.Legend; } set { _view.Legend = value; } }
        IChartTooltip IChartView.Tooltip { get { return _view.Tooltip; } set { _view.Tooltip = value; } }
        IEnumerable<ChartElement> IChartView.VisualElements { get { return _view.VisualElements; } set { _view.VisualElements = value; } }
        object IChartView.SyncContext { get { return _view.SyncContext; } set { _view.SyncContext = value; } }
        event ChartPointsHandler IChartView.DataPointerDown { add { _view.DataPointerDown += value; } remove { _view.DataPointerDown -= value; } }
        event ChartPointHoverHandler IChartView.HoveredPointsChanged { add { _view.HoveredPointsChanged += value; } remove { _view.HoveredPointsChanged -= value; } }
        event ChartPointHandler IChartView.ChartPointPointerDown { add { _view.ChartPointPointerDown += value; } remove { _view.ChartPointPointerDown -= value; } }
        event ChartEventHandler IChartView.Measuring { add { _view.Measuring += value; } remove { _view.Measuring -= value; } }
        event ChartEventHandler IChartView.UpdateStarted { add { _view.UpdateStarted += value; } remove { _view.UpdateStarted -= value; } }
        event ChartEventHandler IChartView.UpdateFinished { add { _view.UpdateFinished += value; } remove { _view.UpdateFinished -= value; } }
        event VisualElementsHandler IChartView.VisualElementsPointerDown { add { _view.VisualElementsPointerDown += value; } remove { _view.VisualElementsPointerDown -= value; } }
    }
}
