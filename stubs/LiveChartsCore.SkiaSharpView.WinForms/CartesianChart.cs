// Stands in for LiveChartsCore.SkiaSharpView.WinForms.CartesianChart: a WinForms control that
// draws the package's SKCartesianChart with the series, axes, sections, legend and tooltip set on it.
using System.Collections.Generic;
using LiveChartsCore.Drawing;
using LiveChartsCore.Kernel.Sketches;
using LiveChartsCore.Measure;
using LiveChartsCore.SkiaSharpView.SKCharts;

namespace LiveChartsCore.SkiaSharpView.WinForms
{
    /// <summary>
    /// The library's chart offers ZoomMode, DrawMarginFrame, ZoomingSpeed and the scaling methods
    /// as public members and zooms or pans with the mouse. This stub reaches them only through
    /// ICartesianChartView and handles no wheel or drag, so a zoom mode changes nothing on screen.
    /// </summary>
    public class CartesianChart : ChartControl, ICartesianChartView
    {
        private readonly SKCartesianChart _chart;

        public CartesianChart() : this(new SKCartesianChart())
        {
        }

        private CartesianChart(SKCartesianChart chart) : base(chart)
        {
            _chart = chart;
        }

        public IEnumerable<ISeries> Series
        {
            get { return _chart.Series; }
            set { _chart.Series = value; Invalidate(); }
        }

        public IEnumerable<ICartesianAxis> XAxes
        {
            get { return _chart.XAxes; }
            set { _chart.XAxes = value; Invalidate(); }
        }

        public IEnumerable<ICartesianAxis> YAxes
        {
            get { return _chart.YAxes; }
            set { _chart.YAxes = value; Invalidate(); }
        }

        public IEnumerable<CoreSection> Sections
        {
            get { return _chart.Sections; }
            set { _chart.Sections = value; Invalidate(); }
        }

        public FindingStrategy FindingStrategy
        {
            get { return _chart.FindingStrategy; }
            set { _chart.FindingStrategy = value; }
        }

        protected override FindingStrategy HoverFindingStrategy
        {
            get { return FindingStrategy; }
        }

        // ICartesianChartView: the rest is the in-memory chart's.
        CartesianChartEngine ICartesianChartView.Core { get { return _chart.Core; } }
        CoreDrawMarginFrame ICartesianChartView.DrawMarginFrame { get { return _chart.DrawMarginFrame; } set { _chart.DrawMarginFrame = value; } }
        ZoomAndPanMode ICartesianChartView.ZoomMode { get { return _chart.ZoomMode; } set { _chart.ZoomMode = value; } }
        double ICartesianChartView.ZoomingSpeed { get { return _chart.ZoomingSpeed; } set { _chart.ZoomingSpeed = value; } }
        bool ICartesianChartView.MatchAxesScreenDataRatio { get { return _chart.MatchAxesScreenDataRatio; } set { _chart.MatchAxesScreenDataRatio = value; } }
        LvcPointD ICartesianChartView.ScalePixelsToData(LvcPointD point, int xAxisIndex, int yAxisIndex) { return _chart.ScalePixelsToData(point, xAxisIndex, yAxisIndex); }
        LvcPointD ICartesianChartView.ScaleDataToPixels(LvcPointD point, int xAxisIndex, int yAxisIndex) { return _chart.ScaleDataToPixels(point, xAxisIndex, yAxisIndex); }
    }
}
