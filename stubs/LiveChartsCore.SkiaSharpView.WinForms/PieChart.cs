// Stands in for LiveChartsCore.SkiaSharpView.WinForms.PieChart: a WinForms control that draws the
// package's SKPieChart with the series, angles, legend and tooltip set on it.
using System.Collections.Generic;
using LiveChartsCore.Kernel.Sketches;
using LiveChartsCore.Measure;
using LiveChartsCore.SkiaSharpView.SKCharts;

namespace LiveChartsCore.SkiaSharpView.WinForms
{
    public class PieChart : ChartControl, IPieChartView
    {
        private readonly SKPieChart _chart;

        public PieChart() : this(new SKPieChart())
        {
        }

        private PieChart(SKPieChart chart) : base(chart)
        {
            _chart = chart;
        }

        public IEnumerable<ISeries> Series
        {
            get { return _chart.Series; }
            set { _chart.Series = value; Invalidate(); }
        }

        public double InitialRotation
        {
            get { return _chart.InitialRotation; }
            set { _chart.InitialRotation = value; Invalidate(); }
        }

        public double MaxAngle
        {
            get { return _chart.MaxAngle; }
            set { _chart.MaxAngle = value; Invalidate(); }
        }

        public double MinValue
        {
            get { return _chart.MinValue; }
            set { _chart.MinValue = value; Invalidate(); }
        }

        public double MaxValue
        {
            get { return _chart.MaxValue; }
            set { _chart.MaxValue = value; Invalidate(); }
        }

        protected override FindingStrategy HoverFindingStrategy
        {
            get { return FindingStrategy.Automatic; }
        }

        // IPieChartView: the rest is the in-memory chart's.
        PieChartEngine IPieChartView.Core { get { return _chart.Core; } }
        /// <summary>
        /// Unlike the other setters, this one does not repaint here. The LiveCharts control redraws
        /// on this change too.
        /// </summary>
        bool IPieChartView.IsClockwise { get { return _chart.IsClockwise; } set { _chart.IsClockwise = value; } }
    }
}
